using System.IO;
using Xunit;

namespace fendaLia.Tests
{
    public class TabletTests : VisitTestBase
    {
        private const string Pictures = "devices/Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/";
        private const string Camera = "devices/Tab A/Speicher/DCIM/Camera/";

        private string VisitFile(string visitId, string fileName)
        {
            return Path.Combine(this.DataRoot, "Visits", visitId, fileName);
        }

        [Fact]
        public void ImportVisitsFromTablet_CopiesEachVisitFolderOnce()
        {
            this.WriteFile(Pictures + Meier1 + "/BeratungVoll.json", VisitJson());
            this.WriteFile(Pictures + Meier1 + "/Bild.jpg");
            this.WriteFile(Pictures + Meier1 + "/follow_Export.zip");
            this.WriteFile(Pictures + Huber + "/BeratungVoll.json", VisitJson("Hof Huber"));
            this.WriteFile(Pictures + "liesmich.txt");
            this.WriteFile(Camera + "20200430_110434.jpg");

            Assert.Equal(3, this.Logic.ImportVisitsFromTablet(out var tabletName));
            Assert.Equal("Tab A", tabletName);
            Assert.Equal(VisitJson(), File.ReadAllText(this.VisitFile(Meier1, "BeratungVoll.json")));
            Assert.True(File.Exists(this.VisitFile(Meier1, "Bild.jpg")));
            Assert.False(File.Exists(this.VisitFile(Meier1, "follow_Export.zip")));
            Assert.Equal(2, Directory.GetDirectories(Path.Combine(this.DataRoot, "Visits")).Length);

            Assert.Equal(0, this.Logic.ImportVisitsFromTablet(out _));
            Assert.Equal(1, this.Logic.ImportVisitsFromTablet(out _, Huber, true));
        }

        [Fact]
        public void ImportPicturesFromTablet_CopiesThePhotosOfAVisitsTime()
        {
            this.WriteVisit(Meier1, VisitJson());
            this.WriteFile(Camera + "20200430_110434.jpg", "photo");
            this.WriteFile(Camera + "20200430_065959.jpg");
            this.WriteFile(Camera + "20200430_150001.jpg");
            this.WriteFile(Camera + "Screenshot.jpg");
            this.Logic.CreateOrUpdateAllVisits();

            Assert.Equal(1, this.Logic.ImportPicturesFromTablet(out _));

            Assert.Equal("photo", File.ReadAllText(this.VisitFile(Meier1, "Camera20200430_110434.jpg")));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(this.DataRoot, "Visits", Meier1)).Length);
            Assert.Equal(0, this.Logic.ImportPicturesFromTablet(out _));
        }

        [Fact]
        public void ReplicateVisitsToTablet_UploadsTheVisitsTheTabletLacks()
        {
            this.WriteFile(Pictures + Meier1 + "/BeratungVoll.json", VisitJson());
            this.WriteVisit(Meier1, VisitJson("lokal"));
            this.WriteVisit(Meier2, VisitJson("neu"));
            this.WriteVisit(Huber, VisitJson(), "BeratungAnonym.json");

            Assert.Equal(1, this.Logic.ReplicateVisitsToTablet(out var tabletName));

            Assert.Equal("Tab A", tabletName);
            Assert.Equal(VisitJson("neu"), File.ReadAllText(Path.Combine(this.Root, Pictures + Meier2 + "/BeratungVoll.json")));
            Assert.Equal(VisitJson(), File.ReadAllText(Path.Combine(this.Root, Pictures + Meier1 + "/BeratungVoll.json")));
            Assert.False(Directory.Exists(Path.Combine(this.Root, Pictures + Huber)));
        }

        [Fact]
        public void ReplicateVisitsToTablet_WithoutPicturesFolder_Fails()
        {
            this.WriteFile(Camera + "20200430_110434.jpg");
            this.WriteVisit(Meier2, VisitJson());

            Assert.Equal(-1, this.Logic.ReplicateVisitsToTablet(out _));
        }

        [Fact]
        public void CheckTabletName_NamesTheTablet()
        {
            Assert.Equal("Unbekannt", this.Logic.CheckTabletName());

            Directory.CreateDirectory(Path.Combine(this.DeviceRoot, "Tab A"));

            Assert.Equal("Tab A", this.Logic.CheckTabletName());
        }

        [Fact]
        public void TabletJobs_WithoutDevice_CopyNothing()
        {
            this.WriteVisit(Meier2, VisitJson());

            Assert.Equal(0, this.Logic.ImportVisitsFromTablet(out var tabletName));
            Assert.Equal("Unbekannt", tabletName);
            Assert.Equal(0, this.Logic.ImportPicturesFromTablet(out _));
            Assert.Equal(0, this.Logic.ReplicateVisitsToTablet(out _));
        }
    }
}
