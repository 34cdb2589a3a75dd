/*
 * Collects the records passed to Write in memory, as one string list per key, and writes them all
 * as a semicolon-separated file when Close is called. Open only stores the target path, so nothing
 * touches the disk until Close. Each Write adds one row and pads the columns so that every list
 * stays aligned by row index. Close pads the remaining columns, sorts the keys for the header and
 * writes every cell quoted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
{
    /// <summary>
    /// Schreibt Dateien als csv-Datei.
    /// </summary>
    public class CsvExport : IExport
    {
        /// <summary>
        /// Pfad der Zieldatei, wird beim Schließen beschrieben.
        /// </summary>
        String filePath;
        /// <summary>
        /// Number of Write calls so far; it is both the row count and the index the next record's
        /// values take in each column list.
        /// </summary>
        int writeCounts;
        /// <summary>
        /// Column store: maps each key to its values, where index i belongs to the i-th Write call.
        /// </summary>
        private Dictionary<string, List<string>> csvProperties = new Dictionary<string, List<string>>();

        /// <summary>
        /// Dateiendung dieses Formats (oline Punkt).
        /// </summary>
        public static readonly String FileExtension = "csv";
        static readonly char separatorCsvCharDE = ';';
        static readonly char numberCsvCharDE = ',';
        static readonly char[] forbiddenCsvChars = new char[] { '\"' };

        /// <summary>
        /// Initialisiert und öffnet Datei, in die geschrieben werden soll.
        /// </summary>
        /// <param name="filePath">Pfad der Datei, die geöffnet werden soll.</param>
        public bool Open(string filePath)
        {
            this.filePath = filePath;
            return true;
        }

        /// <summary>
        /// Beendet Export und schließt Datei.
        /// </summary>
        public void Close()
        {
            if (filePath == null) {
                return;
            }

            // The file is created or overwritten only here, in ISO-8859-1 encoding.
            TextWriter writer = new StreamWriter(File.Create(filePath), Encoding.GetEncoding("iso-8859-1"));

            // Pads columns that ended before the last record: key a written only in row 0 of two
            // rows becomes ["1",""].
            foreach (string key in csvProperties.Keys) {
                FillUpProperty(key, "", writeCounts);
            }
            List<string> sortedKeyList = SortKeys(csvProperties.Keys);

            foreach (string key in sortedKeyList) {
                // Every cell, including the last one in a row, is quoted and followed by the
                // separator.
                writer.Write("\"{0}\"{1}", key, separatorCsvCharDE);
            }
            writer.WriteLine();

            for (int i = 0; i < writeCounts; i++) {
                foreach (string key in sortedKeyList) {
                    // Double quotes are passed as forbidden characters so a value cannot break the
                    // quoting, and decimal points go to the number conversion with the comma as
                    // target.
                    String strToWrite = StringUtils.FilterForbidden(csvProperties[key][i], forbiddenCsvChars, true);
                    strToWrite = StringUtils.ConvertNumberFormat(strToWrite, '.', numberCsvCharDE);
                    writer.Write("\"{0}\"{1}", strToWrite, separatorCsvCharDE);
                }
                writer.WriteLine();
            }

            writer.Close();
            filePath = null;
        }

        public void Write(IDictionary<string, string> writeProperties)
        {
            foreach (string key in writeProperties.Keys)
            {
                AppendProperty(key, writeProperties[key], writeCounts);
            }
            writeCounts++;
        }
        /// <summary>
        /// Funktion Speichern ohne Hint: nicht verwendet
        /// </summary>
        public void SaveAs(string formatHint)
        {            
            if (filePath == null) { return; }
        }

        private void AppendProperty(string key, string value, int entryIdx)
        {
            // Pads earlier rows with empty strings for a key seen for the first time: with
            // writeCounts 1, a new key b gets [""] and then its value, giving ["","2"].
            FillUpProperty(key, "", entryIdx);
            csvProperties[key].Add(value);
        }

        private void FillUpProperty(string key, string dummyValue, int entryIdx)
        {         
            if(!(csvProperties.ContainsKey(key)))
            {
                csvProperties.Add(key, new List<string>());
            }
            List <string> props = csvProperties[key];            
            for (int i = props.Count; i < entryIdx; i++)
            {
                props.Add(dummyValue);
            }
        }

        private List<string> SortKeys(IEnumerable<string> keys)
        {
            List<string> sortedList = new List<string>(keys);
            sortedList.Sort(PropertyUtils.GetIndexedPropertyComparison());
            return sortedList;
        }
    }
}
