/*
 * Fills placeholder cells of an existing .xlsx template in place with values from the first record
 * passed to Write. Write calls collect records into dataProperties, one value per key per call,
 * padded to equal length. Close reads the workbook at the path from Open and visits every cell of
 * every sheet. For a cell whose text, or string formula result, contains a {key} placeholder,
 * Close replaces the whole cell with that key's value. The workbook is then saved over the same
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using fendaLia.CowsAndMore.Context;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
    {
    public class ExcelSingleExport : IExport
        {
        public static readonly string FileExtension = "xlsx";

        private Dictionary<string, List<string>> dataProperties = new Dictionary<string, List<string>>();

        /// <summary>
        /// Counts the Write calls. Close pads every key's list to this length, but only index 0 is
        /// written into cells.
        /// </summary>
        private int writeCounts = 0;
        private string filePath = null;

        public ExcelSingleExport ()
            {
            }

        /// <summary>
        /// Only remembers the path and always returns true. The file is read and rewritten only in
        /// Close.
        /// </summary>
        public bool Open (string filePath)
            {
            this.filePath = filePath;
            return true;
            }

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
            // A cell holding {<dataValuesEmpty>} resolves through this key. It shows "{??}" only
            // if at least one Write happened, because with no records the lists stay empty.
            FillUpProperty (emptyKey, "{??}", writeCounts);

            // Without a path, the collected records are kept and no file is read or written.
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
            IFormulaEvaluator evaluator = xssWorkbook.GetCreationHelper ().CreateFormulaEvaluator ();

            // The formula evaluator created above is shared by all sheets of this workbook.
            for (int i_sheet = 0; i_sheet < xssWorkbook.NumberOfSheets; i_sheet++)
                {
                ISheet sheet = xssWorkbook.GetSheetAt (i_sheet);

                for (var i_row = sheet.FirstRowNum; i_row <= sheet.LastRowNum; i_row++)
                    {
                    IRow exel_row = sheet.GetRow (i_row);
                    if (exel_row != null)
                        {
                        ICell exel_cell = null;
                        string cellValueStr = "";
                        string writeKey = null;

                        // Unlike the expanding export, every cell in the row is checked, and no
                        // scan stops early.
                        for (int i_cell = exel_row.FirstCellNum; i_cell < exel_row.LastCellNum; i_cell++)
                            {
                            exel_cell = exel_row.GetCell (i_cell);
                            cellValueStr = "";
                            writeKey = null;

                            if (exel_cell != null)
                                {
                                if (exel_cell.CellType == CellType.Formula)
                                    {
                                    // Only string formula results are examined. A numeric result
                                    // has a null StringValue and is skipped. A matching formula
                                    // cell gets a plain value, which replaces the formula.
                                    cellValueStr = evaluator.Evaluate (exel_cell).StringValue?.Trim ();
                                    }
                                else
                                    {
                                    cellValueStr = exel_cell.CellType == CellType.String ? exel_cell.StringCellValue?.Trim () : "";
                                    }
                                if (!string.IsNullOrWhiteSpace (cellValueStr))
                                    {
                                    int idx_curly_brackets_start = 0;
                                    int idx_curly_brackets_end = 0;
                                    // Each found pair overwrites writeKey, so only the last {...}
                                    // in the text is used. For example, "{a} {b}" uses "{b}".
                                    while ((idx_curly_brackets_start = cellValueStr.IndexOf ('{', idx_curly_brackets_end)) >= 0)
                                        {
                                        idx_curly_brackets_end = cellValueStr.IndexOf ('}', idx_curly_brackets_start);
                                        if (idx_curly_brackets_end < 0)
                                            break;// no closing bracket founded

                                        // string.substring ( startIndex(inc), lengthIndex (on startIndex) )
                                        writeKey = cellValueStr.Substring (idx_curly_brackets_start, idx_curly_brackets_end - idx_curly_brackets_start + 1);
                                        }

                                    if (!string.IsNullOrWhiteSpace (writeKey))
                                        {
                                        // The entire cell content becomes the value. For example,
                                        // "Name: {cow.Name}" turns into just the name, without the
                                        // "Name: " text.
                                        SetCellValueOfKey (exel_cell, writeKey);
                                        }
                                    }
                                }
                            } // for each cell in row
                        } // if not null
                    } // for each row in sheet
                }

            using (var fileStream = new FileStream (filePath, FileMode.Create, FileAccess.Write))
                {
                xssWorkbook.Write (fileStream);
                }

            // Clearing the path stops a second Close from rewriting the file. The records
            // themselves are kept.
            filePath = null;
            }

        /// <summary>
        /// Adds one record under index writeCounts. Keys missing from this call are padded with ""
        /// later.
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
        /// With "Debug", logs every key with its first value. It does nothing after Close.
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
        /// A key first seen at entryIdx 2 is padded to ["", ""] before the value is added, so the
        /// value lands at index 2.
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
        /// Extends the list up to entryIdx entries with dummyValue. It never shortens a list.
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

        /// <summary>
        /// Strips the braces from writeKey and writes the value at dataIdx, which defaults to
        /// record 0. A key that was never written leaves the cell as "". When the style has a
        /// non-General data format and the text parses as a double in the current culture, the
        /// value is stored as a number.
        /// </summary>
        private void SetCellValueOfKey (ICell writeCell, string writeKey, int dataIdx = 0)
            {
            if (writeCell == null)
                return;
            string key = writeKey.Substring (1, writeKey.Length - 2);

            string cellText = "";
            if (dataProperties.ContainsKey (key))
                {
                cellText = dataProperties[key][dataIdx];
                }

            if (writeCell.CellStyle.DataFormat > 0)
                {
                double doubleVal;
                if (double.TryParse (cellText, out doubleVal))
                    {
                    writeCell.SetCellValue (doubleVal);
                    }
                else
                    {
                    writeCell.SetCellValue (cellText);
                    }
                }
            else
                {
                writeCell.SetCellValue (cellText);
                }
            }
        }
    }
