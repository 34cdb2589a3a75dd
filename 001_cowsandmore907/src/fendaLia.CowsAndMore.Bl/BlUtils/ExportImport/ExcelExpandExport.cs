/*
 * Fills an existing .xlsx template with every record passed to Write, spreading the records
 * sideways across columns. Each Write call adds one record to dataProperties, which maps each key
 * to one value per record. Close pads all the lists to the same length, then opens the workbook at
 * the path given to Open. In every row it finds the first cell that holds {key} placeholders or a
 * formula, and copies that cell once per record into the columns to its right, with the
 * placeholders replaced. It then saves the workbook over the same file. Open must be called before
 * Close, and the file must already exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
    {
    public class ExcelExpandExport : IExport
        {
        public static readonly string FileExtension = "xlsx";

        /// <summary>
        /// Maps each key to its values, where index i holds the value from the i-th Write call.
        /// Lists are padded with "" so that, after Close pads them, every list has writeCounts
        /// entries.
        /// </summary>
        private Dictionary<string, List<string>> dataProperties = new Dictionary<string, List<string>>();

        /// <summary>
        /// Counts the Write calls so far, which is also the record index the next Write fills.
        /// Close uses it as the number of columns to write per template cell.
        /// </summary>
        private int writeCounts = 0;
        private string filePath = null;

        public ExcelExpandExport ()
            {
            }

        /// <summary>
        /// Only stores the path and always returns true. The template file is not touched until
        /// Close reads it and then overwrites it.
        /// </summary>
        public bool Open (string filePath)
            {
            this.filePath = filePath;
            return true;
            }

        /// <summary>
        /// Close needs a prior Open with a path to an existing xlsx file. Otherwise padding is the
        /// only step taken and nothing is written.
        /// </summary>
        public void Close ()
            {
            // Hier müssen die gespeicherten Properties verarbeitet werden!

            // Dummy-Sätze auffüllen
            foreach (string key in dataProperties.Keys)
                {
                FillUpProperty (key, "", writeCounts);
                }

            // leeren Wert vor Exel umwandeln, falls nicht belegt.
            string emptyKey = "<dataValuesEmpty>";
            // A cell placeholder {<dataValuesEmpty>} resolves through this key, so it shows "{??}"
            // for every record.
            FillUpProperty (emptyKey, "{??}", writeCounts);

            // Without a path, the accumulated records are kept and no workbook is read or written.
            if (filePath == null)
                return;

            // Zielfile öffnen
            XSSFWorkbook xssWorkbook;
            using (var fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read))
                {
                xssWorkbook = new XSSFWorkbook (fileStream);
                }

            // Zuweisungen vornehmen: Alle Zellen sammeln, die eine geschweifte Klammer mit Name haben.
            // Zugewiesen, wenn im Schlüssel (String genutzt, so dass historische Namen (Variablen) verarbeitet werden können...

            for (int i_sheet = 0; i_sheet < xssWorkbook.NumberOfSheets; i_sheet++)
                {
                ISheet sheet = xssWorkbook.GetSheetAt (i_sheet);

                // Rows that were never created come back as null from GetRow and are skipped.
                for (var i_row = sheet.FirstRowNum; i_row <= sheet.LastRowNum; i_row++)
                    {
                    IRow exel_row = sheet.GetRow (i_row);
                    if (exel_row != null)
                        {
                        int write_cell_num = -1;
                        ICell exel_cell = null;
                        string cellValueStr = "";
                        List<string> writeCellKeyList = new List<string> (2);

                        // Scans left to right and stops at the first formula cell or the first
                        // cell with at least one complete {...} placeholder. write_cell_num and
                        // exel_cell then point at that template cell. If no cell qualifies,
                        // writeCellKeyList is empty after the loop and the row is left unchanged.
                        for (int i_cell = exel_row.FirstCellNum; i_cell < exel_row.LastCellNum; i_cell++)
                            {
                            exel_cell = exel_row.GetCell (i_cell);
                            write_cell_num = i_cell;
                            cellValueStr = "";
                            writeCellKeyList.Clear ();

                            if (exel_cell != null)
                                {
                                if (exel_cell.CellType == CellType.Formula)
                                    {
                                    cellValueStr = exel_cell.CellFormula;
                                    // "{=}" only makes the list non-empty, so the row is expanded
                                    // by copying the formula text unchanged rather than by
                                    // replacing placeholders.
                                    writeCellKeyList.Add ("{=}");
                                    break;
                                    }

                                cellValueStr = exel_cell.CellType == CellType.String ? exel_cell.StringCellValue?.Trim () : "";
                                if (!string.IsNullOrWhiteSpace (cellValueStr))
                                    {
                                    int idx_curly_brackets_start = 0;
                                    int idx_curly_brackets_end = 0;
                                    // Collects each brace pair, braces included. For example, "{a}
                                    // to {b}" yields "{a}" and "{b}". A trailing '{' with no
                                    // closing '}' ends the scan.
                                    while ((idx_curly_brackets_start = cellValueStr.IndexOf ('{', idx_curly_brackets_end)) >= 0)
                                        {
                                        idx_curly_brackets_end = cellValueStr.IndexOf ('}', idx_curly_brackets_start);
                                        if (idx_curly_brackets_end < 0)
                                            break;// no closing bracket founded

                                        // string.substring ( startIndex(inc), lengthIndex (on startIndex) )
                                        string key = cellValueStr.Substring (idx_curly_brackets_start, idx_curly_brackets_end - idx_curly_brackets_start + 1);
                                        writeCellKeyList.Add (key);
                                        }

                                    // Only the first qualifying cell in a row is used as the
                                    // template.
                                    if (writeCellKeyList.Count > 0)
                                        break; // beim ESTE
                                    }
                                }
                            } // for each cell in row

                        if (writeCellKeyList.Count > 0)
                            {
                            // Record i goes into column template+i, so record 0 overwrites the
                            // template cell itself. For example, a template in column C with 3
                            // writes fills C, D and E, and overwrites any existing cells there.
                            for (int i_write = 0; i_write < writeCounts; i_write++)
                                {
                                int exel_write_cell_num = write_cell_num + i_write;
                                // Existing cells are reused so their content is replaced. Missing
                                // cells are created.
                                ICell exel_write_cell = exel_row.GetCell (exel_write_cell_num) ?? exel_row.CreateCell (exel_write_cell_num);

                                // Each target copies the style, cell type and column width of the
                                // template cell.
                                exel_write_cell.CellStyle = exel_cell.CellStyle;
                                exel_write_cell.SetCellType (exel_cell.CellType);
                                sheet.SetColumnWidth (exel_write_cell.ColumnIndex, sheet.GetColumnWidth (exel_cell.ColumnIndex));

                                if (exel_cell.CellType == CellType.Formula)
                                    {
                                    exel_write_cell.SetCellFormula (exel_cell.CellFormula);
                                    }
                                else
                                    {
                                    string cellText = cellValueStr;
                                    foreach (string key in writeCellKeyList)
                                        {
                                        // Strips the braces, so "{cow.Name}" looks up "cow.Name".
                                        // A key that was never written is replaced by its bare
                                        // name.
                                        string key2 = key.Substring (1, key.Length - 2);

                                        string writeText = "";
                                        if (dataProperties.ContainsKey (key2))
                                            {
                                            writeText = dataProperties[key2][i_write];
                                            }
                                        else
                                            {
                                            writeText = key2;
                                            }

                                        cellText = cellText.Replace (key, writeText);
                                        }

                                    // A non-General data format asks for a number. The text is
                                    // stored as a double if it parses in the current culture, and
                                    // as text otherwise.
                                    if (exel_cell.CellStyle.DataFormat > 0)
                                        {
                                        double doubleVal;
                                        if (double.TryParse (cellText, out doubleVal))
                                            {
                                            exel_write_cell.SetCellValue (doubleVal);
                                            }
                                        else
                                            {
                                            exel_write_cell.SetCellValue (cellText);
                                            }
                                        }
                                    else
                                        {
                                        exel_write_cell.SetCellValue (cellText);
                                        }
                                    }
                                } // For each entry...
                            } // if cell found
                        } // if not null
                    } // for each row in sheet
                }

            // Writes over the template file that was read above.
            using (var fileStream = new FileStream (filePath, FileMode.Create, FileAccess.Write))
                {
                xssWorkbook.Write (fileStream);
                }

            // Clearing the path makes a repeated Close skip writing. The collected records are not
            // cleared.
            filePath = null;
            }

        /// <summary>
        /// Adds one record. Keys missing from this call stay shorter until a later AppendProperty
        /// or Close pads them with "".
        /// </summary>
        public void Write (IDictionary<string, string> writeProperties)
            {
            // alle properties übernehmen
            foreach (string key in writeProperties.Keys)
                {
                AppendProperty (key, writeProperties[key], writeCounts);
                }

            writeCounts++;
            }

        /// <summary>
        /// With "Debug", logs every key with its first record's value. Nothing happens once Close
        /// has cleared the path.
        /// </summary>
        public void SaveAs (string formatHint)
            {
            if (filePath == null)
                return;

            if (formatHint == "Debug")
                {
                foreach (string key in dataProperties.Keys)
                    {
                    var list = dataProperties[key];
                    Context.Logger.WriteMessage (string.Format ("{0,-80}: {1}", key, list[0]));
                    }
                }
            }

        /// <summary>
        /// Pads to entryIdx and then appends. For example, a key first seen on the third Write
        /// (entryIdx 2) becomes ["", "", value].
        /// </summary>
        private void AppendProperty (string key, string value, int entryIdx)
            {
            // Bei einer neuen Property müssen alle Werte vorher immer mit leeren Objekten aufgefüllt werden,
            // damit alle Properties immer vollständig vorhanden und nicht ungleich lang sind.
            FillUpProperty (key, "", entryIdx);

            // Erst danach geben wir das tatsächliche Objekt als weiteren Eintrag in die List ein.
            dataProperties[key].Add (value);
            }

        /// <summary>
        /// Creates the list if needed and pads it with dummyValue up to entryIdx entries. A list
        /// that is already longer is never shortened.
        /// </summary>
        private void FillUpProperty (string key, string dummyValue, int entryIdx)
            {
            if (!dataProperties.ContainsKey (key))
                {
                dataProperties.Add (key, new List<string> ());
                }

            List<string> propList = dataProperties[key];
            for (int i = propList.Count; i < entryIdx; i++)
                {
                propList.Add (dummyValue);
                }
            }
        }
    }
