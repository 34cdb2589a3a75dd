using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace fendaLia.CowsAndMore.Context
{
    public static class AppContext
    {
        //-------------------------------------------------------------
        static AppContext()
        {
        }

        //-------------------------------------------------------------
        public static void Close()
        {
        }


        //---------------------------------------
        // Properties: Internationality
        //
        public static System.Globalization.CultureInfo Culture
        {
            get { return System.Globalization.CultureInfo.GetCultureInfo("en-GB"); }
        }

        public static System.Globalization.CultureInfo CultureUi
        {
            get { return System.Globalization.CultureInfo.GetCultureInfo("de-DE"); }
        }

        //---------------------------------------
        // Properties: EXE
        //
        public   static string    ExeTitle            { get { return GetExeTitle();  } }
        public   static string    ExeName             { get { return GetExeName();   } }
        public   static string    ExeDirectory        { get { return GetExeDir();   } }
        public   static string    ExeVersion          { get { return GetBuild();     } }
        public   static string    AppDataDirectory    { get { return GetAppDataDir();   } }
        private static string GetExeTitle()     { return System.Reflection.Assembly.GetEntryAssembly().GetCustomAttribute<System.Reflection.AssemblyTitleAttribute>().Title ; }
        private static string GetExeName()      { return System.Reflection.Assembly.GetEntryAssembly().GetName().Name; }
        private static string GetExeDir()       { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location); }
        private static string GetBuild()
        {
            Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            //
            // Build (in Days since 1.1.2000) and Revision (in Seconds since Midnight) was set final by project.csproj after build
            // also: AssemblyVersion and AssemblyFileVersion in file AssemblyInfo.cs
            //
            DateTime build = new DateTime(2000, 1, 1) + new TimeSpan(version.Build, 0, 0, 0);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1:yyyy-MM-dd})", version.ToString(2), build);
        }
        private static string GetAppDataDir()   // with write access for all users!
        {
            string exePath  = GetExeDir();
            String progFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            String progFileX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            //-----------
            if (exePath.StartsWith(progFile) || exePath.StartsWith(progFileX86))
            {
                // install in Programm Data with special root name!
                //    C:\ProgramData\fendaLia\WpfApp2.exe        <= C:\Program Files (x86)\proPlant\WpfApp2.exe
                //
                string rootName = String.Format(System.Globalization.CultureInfo.InvariantCulture, @"fendaLia\{0}", GetExeName());
                exePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), rootName);
                //-----------
                if (!Directory.Exists(exePath))
                {
                    Directory.CreateDirectory(exePath);
                }
                //-----------
                // Diretory replaces escape sequences: 
                // as the multiple backslash is difficult to read and maintain, there is literal sequences: @"<path>"
                // for me the best way here - normal string with interpolation is over nearly 80 chars long
                //
                try
                {
                    DirectorySecurity dirSecurity = Directory.GetAccessControl(exePath);
                    dirSecurity.AddAccessRule(
                        new FileSystemAccessRule(
                            new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                            FileSystemRights.FullControl,
                            InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                            PropagationFlags.InheritOnly,
                            AccessControlType.Allow));
                    Directory.SetAccessControl(exePath, dirSecurity);
                }
                catch (Exception)
                {
                    //Ignore
                }
            }
            return Path.GetFullPath(exePath);
        }
    }
}
