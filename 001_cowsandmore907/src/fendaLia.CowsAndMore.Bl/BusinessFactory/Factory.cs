using fendaLia.CowsAndMore.Bl.BlUtils.ExportImport;
using fendaLia.CowsAndMore.Bl.Logic;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Context;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace fendaLia.CowsAndMore.Bl.BusinessFactory
{
    /// <summary>
    /// Creates the logic and the exporters, and knows the data folder with its sub-folders.
    /// </summary>
    public static class Factory
    {
        private static readonly AppConfiguration appConfiguration = new AppConfiguration();
        private static readonly List<VisitFrame> knownVisits = new List<VisitFrame>();
        private static string dataRoot;

        /// <summary>
        /// Uses the data folder below the program's data directory.
        /// </summary>
        public static bool TryInit(out string dataRoot)
        {
            return TryInit(Path.Combine(Context.AppContext.AppDataDirectory, "Data"), out dataRoot);
        }

        /// <summary>
        /// Uses the given data folder: makes its sub-folders and proves that it can write there.
        /// </summary>
        public static bool TryInit(string dataDirectory, out string dataRoot)
        {
            dataRoot = Path.GetFullPath(dataDirectory);
            Factory.dataRoot = dataRoot;
            try
            {
                Directory.CreateDirectory(GetVisitDir());
                Directory.CreateDirectory(GetExportDir());
                Directory.CreateDirectory(GetTemplateDir());
                Directory.CreateDirectory(GetConfigDir());
                string probe = Path.Combine(dataRoot, "write.probe");
                File.WriteAllText(probe, "");
                File.Delete(probe);
            }
            catch (Exception ex)
            {
                Logger.WriteException(ex);
                return false;
            }
            return true;
        }

        public static string GetVisitDir()      { return Path.Combine(dataRoot, "Visits"); }
        public static string GetExportDir()     { return Path.Combine(dataRoot, "Export"); }
        public static string GetTemplateDir()   { return Path.Combine(dataRoot, "Templates"); }
        public static string GetConfigDir()     { return Path.Combine(dataRoot, "Config"); }

        /// <summary>
        /// Names (without extension) of the templates that match the pattern.
        /// </summary>
        public static List<string> GetTemplateList(string pattern)
        {
            return Directory.GetFiles(GetTemplateDir(), pattern)
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public static string GetTemplatePath(string name, string extension)
        {
            return Path.Combine(GetTemplateDir(), name + "." + extension);
        }

        public static List<VisitFrame> GetKnownVisits()             { return knownVisits; }
        public static AppConfiguration GetAppConfiguration()        { return appConfiguration; }

        public static VisitLogic CreateVisitLogic()                 { return new VisitLogic(); }
        public static ConsultationLogic CreateConsultationLogic()   { return new ConsultationLogic(); }
        public static CowConnectLogic CreateCowConnectLogic()       { return new CowConnectLogic(); }
        public static ConfigurationLogic CreateConfigurationLogic() { return new ConfigurationLogic(appConfiguration, GetConfigDir()); }

        public static IImport CreateJsonImport()                    { return new JsonImport(); }
        public static IExport CreateJsonExport()                    { return new JsonExport(); }
        public static IExport CreateCsvExport()                     { return new CsvExport(); }
        public static IExport CreateDocXExport()                    { return new DocXExport(); }

        /// <summary>
        /// The Excel export: many visits side by side (expand), or one visit (single).
        /// </summary>
        public static IExport CreateExcelExport(bool expand)
        {
            return expand ? (IExport)new ExcelExpandExport() : new ExcelSingleExport();
        }
    }
}
