/*
 * Writes property values into a copy of an existing JSON file. Open checks the extension and
 * derives a sibling output path. Each Write re-reads the source file and replaces the values found
 * at the JSON paths given as keys, converting each string to the token's current type. It then
 * writes the whole document to the output file. Because the source is re-read every time, each
 * Write's output reflects only that call's properties.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using fendaLia.CowsAndMore.Context;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
    {
    /// <summary>
    /// Direct JSON export based on a JSON file that is read on each write.
    /// The updated content is written to a file beside it ending with "Test.json".
    ///
    /// Provides updates to properties in a JSON file.
    /// </summary>
    /// <remarks>
    /// Keys are JSON paths, e.g. foo.bar.List[0] notation.
    /// </remarks>
    public class JsonExport : IExport
        {
        public static readonly string FileExtension = "json";

        private string filePath = null;
        private string filePathTest = null;

        public JsonExport ()
            {
            }

        public bool Open (string filePath)
            {
            try
                {
                // GetExtension returns ".json", which ends with "json". A path with no extension
                // gives "" and fails the check.
                if (!Path.GetExtension (filePath).EndsWith (FileExtension))
                    {
                    return false;
                    }

                this.filePath = filePath;
                // For example, "data.json" becomes "data.Test.json", so the source file itself is
                // never written.
                this.filePathTest = Path.ChangeExtension (filePath, "Test.json");
                }
            catch (Exception ex)
                {
                throw ex;
                }

            return true;
            }

        /// <summary>
        /// Once the path is cleared, later Write calls do nothing until Open is called again.
        /// </summary>
        public void Close ()
            {
            // does nothing, besides removing filePath
            filePath = null;
            }

        public void Write (System.Collections.Generic.IDictionary<string, string> writeProperties)
            {
            if (filePath == null)
                return;

            try
                {
                // reader and writer streams.
                using var inputReader = new JsonTextReader (File.OpenText (filePath));

                // Floats are read as double, and dates are not parsed, so date-like strings stay
                // String tokens and are written back as text.
                inputReader.FloatParseHandling = FloatParseHandling.Double;
                inputReader.DateParseHandling = DateParseHandling.None;

                // The cast requires the root to be a JSON object. An array root throws here, and
                // the exception is rethrown.
                var inputRoot = (JObject)JToken.ReadFrom (inputReader);
                inputReader.CloseInput = true;
                inputReader.Close ();

                foreach (string key in writeProperties.Keys)
                    {
                    string str = writeProperties[key];

                    // converts a key to json path and sets the value
                    var val = inputRoot.SelectToken (key) as JValue;
                    if (val != null)
                        {
                        val.Value = ConvertStringToTokenType (val.Type, str);
                        }
                    }

                // Recreates the output file on every Write, replacing the previous output.
                using var outputWriter = new JsonTextWriter (File.CreateText (filePathTest));
                outputWriter.FloatFormatHandling = FloatFormatHandling.DefaultValue;
                outputWriter.DateFormatHandling = DateFormatHandling.IsoDateFormat;

                inputRoot.WriteTo (outputWriter);
                outputWriter.CloseOutput = true;
                outputWriter.Close ();
                }
            catch (Exception ex)
                {
                throw ex;
                }
            }

        public void SaveAs (string formatHint)
            {
            }

        /// <summary>
        /// Null yields a JSON null. Strings pass through. Booleans are true when the first
        /// character is t, T or 1-9. Floats go through GetDouble, which accepts ',' as the decimal
        /// mark and gives NaN if parsing fails. Integers are parsed with the invariant culture and
        /// give 0 if parsing fails. Any other token type, such as null or date, receives the raw
        /// string.
        /// </summary>
        private static object ConvertStringToTokenType (JTokenType tokenType, string value)
            {
            if (value == null)
                {
                return null;
                }
            else if (tokenType == JTokenType.String)
                {
                return value;
                }
            else if (tokenType == JTokenType.Boolean)
                {
                return NumberUtils.GetBoolean (value);
                }
            else if (tokenType == JTokenType.Float)
                {
                return NumberUtils.GetDouble (value);
                }
            else if (tokenType == JTokenType.Integer)
                {
                return NumberUtils.GetInt32 (value);
                }
            else
                {
                return value;
                }
            }
        }
    }
