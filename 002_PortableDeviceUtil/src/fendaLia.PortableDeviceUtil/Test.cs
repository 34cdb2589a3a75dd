/*
 * Test.Main runs the PortableDeviceUtil calls in the order they depend on. Init enumerates MTP
 * devices first, and every later call targets device index 0. It then lists two filtered trees,
 * downloading each matched file into the user's Pictures folder, and finally creates a folder and
 * uploads a file under an id taken from the first listing. Each wrapper call returns early while
 * ErrorMessage differs from ErrorNone, so one failure mutes the later calls until the message is
 * reset.
 */
using System;
using System.IO;
using System.Linq;


namespace fendaLia.PortableDeviceUtil
{
    /// <summary>
    /// This is an example of how to use methods of this namespace.
    /// </summary>
    public class Test
    {
        /// <summary>
        /// Filters for ReadFileList. Splitting on "/" drops empty entries, while AddFiles keeps a
        /// file only if its parent path contains the whole string, slash included:
        /// "Phone/DCIM/Camera/" contains "/DCIM".
        /// </summary>
        private static string androidSearchDir = "/Android/data/de.fendalia.CowsAndMore/files/Pictures";
        private static string dcimSearchDir = "/DCIM";

        /// <summary>
        /// Test main method.
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            Console.WriteLine("Devices");

            var pdu = new PortableDeviceUtil();
            pdu.Init();

            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);
            Console.WriteLine("  Cnt: {0}", pdu.DeviceCount);

            if (pdu.DeviceCount <= 0)
            {
                Console.WriteLine("NO device found");
                Console.WriteLine("Press any key to continue.");
                Console.ReadKey();
                return;
            }

            for (int i = 0; i < pdu.DeviceCount; i++)
            {
                Console.WriteLine("  {0,3}: {1}", i, pdu[i]);
            }

            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("ReadFileList - CowsAndMore");

            // Walks at most 4 levels deep and at most 20 objects per directory.
            var fileListCowsAndMore = pdu.ReadFileList(0, "", 4, 20, androidSearchDir);

            Console.WriteLine("  Cnt: {0}", fileListCowsAndMore.Count);
            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            foreach (var keyValue in fileListCowsAndMore)
            {
                Console.WriteLine("{0,-20} -> {1}", keyValue.Key, keyValue.Value);

                // Folder entries are listed whatever the filter and end with the directory marker,
                // so this check keeps downloads to files inside the filtered path.
                if (keyValue.Value.Contains(androidSearchDir) && (!keyValue.Value.EndsWith(pdu.DirectoryMarker)))
                {
                    // The local file name is the device object id, not the file's device name.
                    var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), keyValue.Key);

                    pdu.DownloadFile(keyValue.Key, filePath);
                }
            }

            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("ReadFileList - DCIM");

            var fileListDCIM = pdu.ReadFileList(0, "", 4, 20, dcimSearchDir);

            Console.WriteLine("  Cnt: {0}", fileListDCIM.Count);
            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            foreach (var keyValue in fileListDCIM)
            {
                Console.WriteLine("{0,-20} -> {1}", keyValue.Key, keyValue.Value);

                if (keyValue.Value.Contains(dcimSearchDir) && (!keyValue.Value.EndsWith(pdu.DirectoryMarker)))
                {
                    var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), keyValue.Key);

                    pdu.DownloadFile(keyValue.Key, filePath);
                }
            }

            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("CreateFolder & UploadFile");

            // Clears any download error so CreateFolder and UploadFile are not skipped.
            pdu.ErrorMessage = "";

            // Takes the first matching id in dictionary enumeration order, or null if the listing
            // came back empty.
            string folderIdToUseForAddedFolders = (from item in fileListCowsAndMore where item.Value.Contains(androidSearchDir) select item.Key).FirstOrDefault();

            string newlyCreatedFolderId = pdu.CreateFolder(folderIdToUseForAddedFolders, "abab");
            Console.WriteLine("  New: {0}", newlyCreatedFolderId);
            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            // Uploads to the same parent folder, not the newly created one; the relative path
            // resolves against the working directory.
            pdu.UploadFile(folderIdToUseForAddedFolders, @".\test.jpg");
            Console.WriteLine("  Msg: {0}", pdu.ErrorMessage);

            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Press any key to continue.");
            Console.ReadKey();
        }
    }
}
