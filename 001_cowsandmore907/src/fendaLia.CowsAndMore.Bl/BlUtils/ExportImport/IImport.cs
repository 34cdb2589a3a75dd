using System.Collections.Generic;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
{
    /// <summary>
    /// Reads property sets (key -> value) from a file.
    /// </summary>
    public interface IImport
    {
        bool Open(string filePath);

        void Read(IDictionary<string, string> readProperties);

        void Close();
    }
}
