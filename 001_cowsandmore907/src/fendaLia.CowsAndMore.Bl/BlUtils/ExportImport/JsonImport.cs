/*
 * Reads a JSON file and flattens it into pairs of path and string value. Open checks the extension
 * and opens the reader that Read consumes, and Close releases it. Read walks every remaining token
 * in one call and stores each scalar under its JSON path, such as "herd[0].name". Later tokens
 * with the same path overwrite earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
{
    public class JsonImport : IImport
    {
        /// <summary>
        /// Dateiendung dieses Formats (oline Punkt).
        /// </summary>
        public static readonly String FileExtension = "json";

        /// <summary>
        /// Reader der geöffneten Datei.
        /// </summary>
        private TextReader document;
        
        /// <summary>
        /// Initialisiert und öffnet Datei, aus der gelesen werden soll.
        /// </summary>
        /// <param name="filePath">Pfad der Datei, die geöffnet werden soll.</param>
        public bool Open(string filePath)
        {
            try
            {
                // Path.GetExtension includes the dot, so ".json" passes, and any other file is
                // refused without being opened.
                if (!Path.GetExtension(filePath).EndsWith(FileExtension))
                {
                    return false;
                }
                document = File.OpenText(filePath);
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Ending importer and closes activ File
        /// </summary>
        public void Close()
        {
            if (document != null)
            {
                document.Close();
            }
            document = null;
        }

        /// <summary>
        /// Reads the next properties out of json
        /// </summary>
        /// <param name="readProperties">Dictionary with path and value of the properties</param>
        public void Read(IDictionary<string, string> readProperties)
        {
            if (document == null) { return; }
            try
            {
                // Double float handling and disabled date parsing make the casts in
                // ConvertValueAsTokenType match: floats arrive as double, and date-like strings
                // stay strings.
                JsonReader jsonReader = new JsonTextReader(document)
                {
                    FloatParseHandling = FloatParseHandling.Double,
                    DateParseHandling = DateParseHandling.None
                };
                while (jsonReader.Read())
                {
                    string section = jsonReader.Path;
                    string value = ConvertValueAsTokenType(jsonReader.TokenType, jsonReader.Value);
                    // Tokens that yield null add nothing; these include property names, the starts
                    // of objects and arrays, and JSON null.
                    if (value != null)
                    {
                        if (readProperties.ContainsKey(section))
                        {
                            readProperties[section] = value;
                        }
                        else
                        {
                            readProperties.Add(section, value);
                        }
                    }
                }
                // Keeps the underlying reader open, so that Close remains the place that disposes
                // it.
                jsonReader.CloseInput = false;
                jsonReader.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private static string ConvertValueAsTokenType(JsonToken tt, object value)
        {
            if (value == null) { return null; }
            if (tt == JsonToken.String) { return value.ToString(); }
            // Booleans become "0" or "1". Floats are rounded to two decimals in the current
            // culture, so 3.14159 becomes "3.14" or "3,14".
            if (tt == JsonToken.Boolean) { return (((bool)value) == false) ? "0" : "1"; }
            if (tt == JsonToken.Date) { return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"); }
            if (tt == JsonToken.Float) { return ((double)value).ToString("F2"); }
            if (tt == JsonToken.Integer) { return ((long)value).ToString(); }
            return null;
        }
    }
}
