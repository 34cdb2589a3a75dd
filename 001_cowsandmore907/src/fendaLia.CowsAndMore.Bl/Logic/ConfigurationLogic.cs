/*
 * Resolves a resource name to a full file path, looking first in a per-configuration folder under
 * the configuration directory and then in the Resources folder beside the executable; an empty
 * string means not found.
 */
using System.IO;
using fendaLia.CowsAndMore.Context;

namespace fendaLia.CowsAndMore.Bl.Logic
{
    public class ConfigurationLogic
    {

        private readonly AppConfiguration appConfiguration;

        private readonly string configurationDir;


        // Public:
        #region *** public: ***


        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationLogic(AppConfiguration appConfiguration, string configurationDir)
        {
            this.appConfiguration   = appConfiguration;
            this.configurationDir   = configurationDir;
        }






        // Config-Resource
        #region *** ConfigResourcePath ***

        /// <summary>
        /// Config-Resource
        /// </summary>
        public string GetConfigResourcePath(string resourceValue)
        {
            // Blank input short-circuits to an empty string rather than null, the same value
            // returned when no file is found, so callers test one result.
            if(string.IsNullOrWhiteSpace(resourceValue))
            {
                return "";
            }


            string path     = null;


            // The configuration folder wins over the shared one. For example, with ConfigId "A"
            // and resourceValue "logo.png" it checks configurationDir/Config.A/logo.png.
            path    = Path.Combine(configurationDir, "Config" + "." + appConfiguration.ConfigId, resourceValue);
            if(File.Exists(path))
            {
                return path;
            }


            // Fallback used only when the configuration folder lacks the file.
            path    = Path.Combine(AppContext.ExeDirectory, "Resources", resourceValue);
            if(File.Exists(path))
            {
                return path;
            }

            return "";
        }
        #endregion


        public void LoadConfiguration()
        {
        }


        #endregion
    }
}
