using System.Collections.Generic;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
{
    /// <summary>
    /// Writes property sets (key -> value) into a file.
    /// </summary>
    public interface IExport
    {
        bool Open(string filePath);

        void Write(IDictionary<string, string> writeProperties);

        void SaveAs(string formatHint);

        void Close();
    }
}
