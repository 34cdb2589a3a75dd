using System;
using System.IO;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    public static class FileUtils
        {
        /// <summary>
        /// Ensures a directory for the file exists.
        /// </summary>
        /// <param name="directoryPath">The directoryPath.</param>
        /// <returns></returns>
        public static string PrepareDirectory (string directoryPath)
            {
            if (!Directory.Exists (directoryPath))
                {
                Directory.CreateDirectory (directoryPath);
                }
            return directoryPath;
            }

        /// <summary>
        /// See https://msdn.microsoft.com/en-us/library/bb762914.aspx. Copies a directory.
        /// </summary>
        /// <param name="sourceDirName">Name of the source dir.</param>
        /// <param name="destDirName">Name of the dest dir.</param>
        /// <param name="copySubDirs">if set to <c>true</c> [copy sub dirs].</param>
        /// <param name="overwrite"></param>
        /// <exception cref="IOException"></exception>
        public static void DirectoryCopy (string sourceDirName, string destDirName, bool copySubDirs, bool overwrite)
            {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo (sourceDirName);

            if (!dir.Exists)
                {
                throw new DirectoryNotFoundException (
                          "Source directory does not exist or could not be found: "
                          + sourceDirName);
                }

            var subDirectories = dir.GetDirectories ();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists (destDirName))
                {
                Directory.CreateDirectory (destDirName);
                }

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles ();
            foreach (var fileInfo in files)
                {
                string tempPath = Path.Combine (destDirName, fileInfo.Name);
                fileInfo.CopyTo (tempPath, overwrite);
                }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
                {
                foreach (var subdir in subDirectories)
                    {
                    string temppath = Path.Combine (destDirName, subdir.Name);
                    DirectoryCopy (subdir.FullName, temppath, copySubDirs, overwrite);
                    }
                }
            }
        }
    }
