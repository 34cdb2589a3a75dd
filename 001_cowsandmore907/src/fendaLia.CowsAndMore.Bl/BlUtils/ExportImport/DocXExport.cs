using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.XWPF.UserModel;

namespace fendaLia.CowsAndMore.Bl.BlUtils.ExportImport
    {
    /// <summary>
    /// Fills the {key} placeholders of a Word (docx) document with the written properties; unknown keys become empty.
    /// </summary>
    public class DocXExport : IExport
        {
        public static readonly string FileExtension = "docx";

        private readonly Dictionary<string, string> dataProperties = new Dictionary<string, string> ();

        private string filePath = null;

        public DocXExport ()
            {
            }

        public bool Open (string filePath)
            {
            this.filePath = filePath;
            return true;
            }

        public void Write (IDictionary<string, string> writeProperties)
            {
            foreach (string key in writeProperties.Keys)
                {
                dataProperties[key] = writeProperties[key];
                }
            }

        public void SaveAs (string formatHint)
            {
            }

        public void Close ()
            {
            if (filePath == null)
                return;

            XWPFDocument document;
            using (var fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read))
                {
                document = new XWPFDocument (fileStream);
                }

            var paragraphs = document.Paragraphs.Concat (
                from table in document.Tables
                from row in table.Rows
                from cell in row.GetTableCells ()
                from paragraph in cell.Paragraphs
                select paragraph);
            foreach (XWPFParagraph paragraph in paragraphs.ToList ())
                {
                FillParagraph (paragraph);
                }

            using (var fileStream = new FileStream (filePath, FileMode.Create, FileAccess.Write))
                {
                document.Write (fileStream);
                }

            filePath = null;
            }

        // The placeholders may stand across several runs: the filled text goes into the paragraph's first run.
        private void FillParagraph (XWPFParagraph paragraph)
            {
            string text = paragraph.Text;
            if (text.IndexOf ('{') < 0 || paragraph.Runs.Count == 0)
                return;

            var filled = new StringBuilder (text.Length);
            int idx = 0;
            int idx_curly_brackets_start;
            while ((idx_curly_brackets_start = text.IndexOf ('{', idx)) >= 0)
                {
                int idx_curly_brackets_end = text.IndexOf ('}', idx_curly_brackets_start);
                if (idx_curly_brackets_end < 0)
                    break;// no closing bracket founded

                string key = text.Substring (idx_curly_brackets_start + 1, idx_curly_brackets_end - idx_curly_brackets_start - 1);
                filled.Append (text, idx, idx_curly_brackets_start - idx);
                filled.Append (dataProperties.TryGetValue (key, out var value) ? value : "");
                idx = idx_curly_brackets_end + 1;
                }
            filled.Append (text.Substring (idx));

            for (int i = paragraph.Runs.Count - 1; i > 0; i--)
                {
                paragraph.RemoveRun (i);
                }
            paragraph.Runs[0].SetText (filled.ToString (), 0);
            }
        }
    }
