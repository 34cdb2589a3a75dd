using System.IO;
using System.Linq;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using Xunit;

namespace fendaLia.Tests
{
    public class VisitLogicTests : VisitTestBase
    {
        [Fact]
        public void CreateOrUpdateAllVisits_ListsTheVisitsGroupedByFarm()
        {
            this.WriteVisit(Meier2, VisitJson());
            this.WriteVisit(Huber, "{ \"Erfassung\": { } }", "BeratungAnonym.json");
            this.WriteVisit(Meier1, VisitJson());
            this.WriteVisit("Huber_kein-Datum", VisitJson());
            this.WriteVisit("Leer_2020-01-01-00-00-00", "", "Bild.jpg");

            var visits = this.Logic.CreateOrUpdateAllVisits();
            visits.Sort();

            Assert.Equal(new[] { Huber, Meier1, Meier2 }, visits.Select(v => v.VisitId));
            Assert.Same(visits, Factory.GetKnownVisits());
            Assert.Equal("Huber", visits[0].FarmName);
            Assert.Equal("Hof Meier", visits[1].FarmName);
            Assert.Equal("Meier", visits[1].FarmId);
            Assert.Equal("Stall Nord", visits[1].FarmPartName);
            Assert.Equal("Hochboxenstall (rein)", visits[1].FarmPartKind);
            Assert.Equal("M1", visits[1].VisitShort);
        }

        [Fact]
        public void GetModelOfIdAndEnsureImagesOfVisit_ShowTheVisitWithItsImages()
        {
            var dir = this.WriteVisit(Meier1, VisitJson());
            this.Logic.CreateOrUpdateAllVisits();
            File.WriteAllText(Path.Combine(dir, "Camera20200430_110434.JPG"), "jpg");
            File.WriteAllText(Path.Combine(dir, "Skizze.png"), "png");
            File.WriteAllText(Path.Combine(dir, "Notiz.txt"), "txt");

            var visit = this.Logic.GetModelOfId(Meier1);
            this.Logic.EnsureImagesOfVisit(visit);

            Assert.Equal("Stall Nord", visit.Consultation["Erfassung.Betriebsdaten.Stallname"]);
            Assert.Equal("", visit.Consultation["Erfassung.Unbekannt"]);
            Assert.Equal(new[] { "Camera20200430_110434", "Skizze" }, visit.Images.Select(i => i.ImageId).OrderBy(i => i));
            Assert.Null(this.Logic.GetModelOfId("Unbekannt_2020-01-01-00-00-00"));
        }

        [Fact]
        public void TrySaveVisit_WritesTheChangedProperties()
        {
            var dir = this.WriteVisit(Meier1, VisitJson());
            var visit = this.Logic.CreateOrUpdateAllVisits().Single();

            visit.Consultation["Erfassung.Betriebsdaten.Stallname"] = "Stall Süd";
            visit.Consultation["Erfassung.Betriebsdaten.GesamtzahlKuehe"] = "125";

            Assert.True(this.Logic.TrySaveVisit(visit));
            var saved = File.ReadAllText(Path.Combine(dir, "BeratungVoll.Test.json"));
            Assert.Contains("\"Stallname\":\"Stall Süd\"", saved);
            Assert.Contains("\"GesamtzahlKuehe\":125", saved);
        }

        [Fact]
        public void DeleteVisit_RemovesFolderAndVisit()
        {
            var dir = this.WriteVisit(Meier1, VisitJson());
            this.WriteVisit(Meier2, VisitJson());
            var visit = this.Logic.CreateOrUpdateAllVisits().First(v => v.VisitId == Meier1);

            Assert.True(this.Logic.DeleteVisit(visit));

            Assert.False(Directory.Exists(dir));
            Assert.Equal(new[] { Meier2 }, Factory.GetKnownVisits().Select(v => v.VisitId));
            Assert.False(this.Logic.DeleteVisit(visit));
        }

        [Theory]
        [InlineData("\"AnzahlHochboxen\": 30, \"AnzahlTiefboxen\": 5", "Hochboxenstall (gemischt)")]
        [InlineData("\"AnzahlHochboxen\": 30, \"AnzahlHeterogen\": true", "Hochboxenstall (heterogen)")]
        [InlineData("\"AnzahlTiefboxen\": 20", "Tiefboxenstall (rein)")]
        [InlineData("\"AnzahlHochverlegteTiefboxen\": 20, \"AnzahlTiefboxen\": 2", "hvTiefboxenstall (gemischt)")]
        [InlineData("\"AnzahlHochboxen\": 10, \"AnzahlTiefboxen\": 10", "Boxenmischstall")]
        public void TryLoadVisit_LabelsTheBoxenSystem(string boxes, string label)
        {
            this.WriteVisit(Meier1, VisitJson(boxes: boxes));

            var visit = this.Logic.CreateOrUpdateAllVisits().Single();

            Assert.Equal(label, visit.Consultation["Erfassung.HaltungManagement.BoxenSystem"]);
        }
    }
}
