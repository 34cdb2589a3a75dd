using System.Collections.Specialized;
using fendaLia.Properties;

namespace fendaLia.CowsAndMore.Context
{
    public static class AppSettings
    {
        //-------------------------------------------------------------
        static AppSettings()
        {
            settings = Properties.Settings.Default;
        }

        private static Settings settings;


        //-------------------------------------------------------------
        public static void Close()
        {
        }



        //- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
        public static void Load() { settings.Reload(); }
        public static void Save() { settings.Save(); }


        //-------------------------------------------------------------
        public static StringCollection  LicenseList   { get { return settings.LicenseList;  } set { settings.LicenseList  = value; } }
        public static string            DataStoreUrl  { get { return settings.DataStoreUrl; } set { settings.DataStoreUrl = value; } }
        public static string            CowConnectUser     { get { return settings.CowConnectUser;     } set { settings.CowConnectUser     = value; } }
        public static string            CowConnectPassword { get { return settings.CowConnectPassword; } set { settings.CowConnectPassword = value; } }



    }
}
