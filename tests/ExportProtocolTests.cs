using System.Collections.Generic;
using System.IO;
using System.Linq;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using NPOI.XSSF.UserModel;
using NPOI.XWPF.UserModel;
using Xunit;

namespace fendaLia.Tests
{
    public class ExportProtocolTests : VisitTestBase
    {
        public ExportProtocolTests()
        {
            this.WriteVisit(Meier1, VisitJson());
            this.WriteVisit(Huber, VisitJson("Hof Huber"));
            this.Logic.CreateOrUpdateAllVisits();
        }

        private static void WriteWorkbook(string path, params string[] cells)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Export");
            for (var i = 0; i < cells.Length; i++)
            {
                var row = sheet.CreateRow(i);
                row.CreateCell(0).SetCellValue(i);
                if (cells[i].StartsWith("="))
                {
                    row.CreateCell(1).SetCellFormula(cells[i].Substring(1));
                }
                else
                {
                    row.CreateCell(1).SetCellValue(cells[i]);
                }
            }
            using (var stream = File.Create(path))
            {
                workbook.Write(stream);
            }
        }

        private static List<List<string>> ReadWorkbook(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                return Enumerable.Range(0, sheet.LastRowNum + 1)
                    .Select(r => sheet.GetRow(r).Cells.Skip(1).Select(c => c.ToString()).ToList()).ToList();
            }
        }

        [Fact]
        public void ExportVisits_WithoutTemplate_WritesCsv()
        {
            var count = this.Logic.ExportVisits(new List<string> { Meier1, Huber }, "ExcelCSV");

            Assert.Equal(2, count);
            var lines = File.ReadAllLines(Directory.GetFiles(Factory.GetExportDir(), "Export-*.csv").Single(), System.Text.Encoding.GetEncoding("iso-8859-1"));
            var header = lines[0].Split(';').ToList();
            var meier = lines[1].Split(';');
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"600,50\"", meier[header.IndexOf("\"Erfassung.Tiere[0].Gewicht\"")]);
            Assert.Equal("\"625,25\"", meier[header.IndexOf("\"Erfassung.Tiere[Mean].Gewicht\"")]);
            Assert.Equal("\"Hof Meier\"", meier[header.IndexOf("\"Erfassung.Betriebsdaten.Betriebsinhaber\"")]);
            Assert.Equal("\"Hof Huber\"", lines[2].Split(';')[header.IndexOf("\"Erfassung.Betriebsdaten.Betriebsinhaber\"")]);
        }

        [Fact]
        public void ExportVisits_ToExcelTemplate_FillsAColumnPerVisit()
        {
            WriteWorkbook(Path.Combine(Factory.GetTemplateDir(), "BetriebsExport.xlsx"),
                "{Erfassung.Betriebsdaten.Betriebsinhaber}", "Kühe: {Erfassung.Betriebsdaten.GesamtzahlKuehe}", "{Erfassung.Tiere[Max].Gewicht}", "{Unbekannt}");

            Assert.Equal(new[] { "BetriebsExport" }, this.Logic.CreateExportList());
            this.Logic.ExportVisits(new List<string> { Meier1, Huber }, "BetriebsExport");

            var rows = ReadWorkbook(Directory.GetFiles(Factory.GetExportDir(), "Export-*.xlsx").Single());
            Assert.Equal(new[] { "Hof Meier", "Hof Huber" }, rows[0]);
            Assert.Equal(new[] { "Kühe: 120", "Kühe: 120" }, rows[1]);
            Assert.Equal(new[] { "650", "650" }, rows[2]);
            Assert.Equal(new[] { "Unbekannt", "Unbekannt" }, rows[3]);
        }

        [Fact]
        public void CreateProtocol_FromWordTemplate_FillsThePlaceholders()
        {
            var document = new XWPFDocument();
            var paragraph = document.CreateParagraph();
            paragraph.CreateRun().SetText("Betrieb: {Visit.");
            paragraph.CreateRun().SetText("FarmName} am {Visit.VisitDate}");
            document.CreateTable(1, 1).GetRow(0).GetCell(0).SetText("Stall {Erfassung.Betriebsdaten.Stallname}{Unbekannt}");
            using (var stream = File.Create(Path.Combine(Factory.GetTemplateDir(), "BeratungsProtokoll.docx")))
            {
                document.Write(stream);
            }
            var visit = this.Logic.GetModelOfId(Meier1);

            Assert.Equal(new[] { "BeratungsProtokoll" }, this.Logic.CreateProtocolList());
            this.Logic.CreateProtocol(visit, "BeratungsProtokoll");

            var protocol = Directory.GetFiles(Path.Combine(Factory.GetVisitDir(), Meier1), "BeratungsProtokoll-*.docx").Single();
            using (var stream = File.OpenRead(protocol))
            {
                var filled = new XWPFDocument(stream);
                Assert.Equal("Betrieb: Hof Meier am 30.04.2020", filled.Paragraphs[0].Text);
                Assert.Equal("Stall Stall Nord", filled.Tables[0].GetRow(0).GetCell(0).GetText());
            }
        }

        [Fact]
        public void CreateProtocol_FromExcelTemplate_FillsOneVisit()
        {
            WriteWorkbook(Path.Combine(Factory.GetTemplateDir(), "Protocol.xlsx"), "{Visit.VisitId}", "x {Erfassung.Betriebsdaten.Stallname}", "{Unbekannt}", "=1+1");
            var visit = this.Logic.GetModelOfId(Huber);

            Assert.Equal(new[] { "Protocol" }, this.Logic.CreateProtocolList("xlsx"));
            this.Logic.CreateProtocol(visit, "Protocol", "xlsx");
            Assert.False(this.Logic.CreateProtocol(visit, "Fehlt", "xlsx"));

            var rows = ReadWorkbook(Directory.GetFiles(Path.Combine(Factory.GetVisitDir(), Huber), "Protocol-*.xlsx").Single());
            Assert.Equal(new[] { Huber }, rows[0]);
            Assert.Equal(new[] { "Stall Nord" }, rows[1]);
            Assert.Equal(new[] { "" }, rows[2]);
            Assert.Equal(new[] { "1+1" }, rows[3]);
        }
    }
}
