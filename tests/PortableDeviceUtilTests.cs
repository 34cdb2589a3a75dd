using System.IO;
using System.Linq;
using fendaLia.PortableDeviceUtil;
using Xunit;

namespace fendaLia.Tests
{
    public class PortableDeviceUtilTests : TestFolders
    {
        private const string Pictures = "/Android/data/de.fendalia.CowsAndMore/files/Pictures";

        public PortableDeviceUtilTests()
        {
            this.WriteFile("devices/Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/v1_2020-04-30-10-00-00/BeratungVoll.json", "{}");
            this.WriteFile("devices/Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/v1_2020-04-30-10-00-00/Bild.jpg", "jpg");
            this.WriteFile("devices/Tab A/Speicher/DCIM/Camera/20200430_110434.jpg", "photo");
            this.WriteFile("devices/Tab A/Speicher/readme.txt");
        }

        [Fact]
        public void Init_CountsAndNamesTheDevices()
        {
            Directory.CreateDirectory(Path.Combine(this.DeviceRoot, "Tab B"));
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();

            Assert.Equal(2, pdu.Init());
            Assert.Equal(pdu.ErrorNone, pdu.ErrorMessage);
            Assert.Equal(new[] { "Tab A", "Tab B" }, new[] { pdu[0], pdu[1] });
        }

        [Fact]
        public void ReadFileList_FollowsThePathFragment()
        {
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();
            pdu.Init();

            var files = pdu.ReadFileList(0, "", 4, 20, Pictures).Values.ToList();

            Assert.Contains("Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/", files);
            Assert.Contains("Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/v1_2020-04-30-10-00-00/", files);
            Assert.Equal(2, files.Count(f => !f.EndsWith(pdu.DirectoryMarker)));
            Assert.Contains("Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/Pictures/v1_2020-04-30-10-00-00/BeratungVoll.json", files);
            Assert.DoesNotContain(files, f => f.Contains("DCIM") || f.Contains("readme"));
        }

        [Fact]
        public void ReadFileList_DepthAndWidthBoundTheWalk()
        {
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();
            pdu.Init();

            var shallow = pdu.ReadFileList(0, "", 1, 20, Pictures).Values;
            var narrow = pdu.ReadFileList(0, "", 4, 1, "").Values;

            Assert.DoesNotContain(shallow, f => f.EndsWith(".json"));
            Assert.Contains(shallow, f => f.EndsWith("v1_2020-04-30-10-00-00/"));
            Assert.Equal(new[] { "Tab A/Speicher/", "Tab A/Speicher/Android/", "Tab A/Speicher/Android/data/", "Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/", "Tab A/Speicher/Android/data/de.fendalia.CowsAndMore/files/" }, narrow);
        }

        [Fact]
        public void DownloadFile_CopiesTheDeviceFile()
        {
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();
            pdu.Init();
            var photo = pdu.ReadFileList(0, "", 4, 20, "/DCIM/Camera").Single(f => f.Value.EndsWith(".jpg"));
            var target = Path.Combine(this.Root, photo.Key);

            pdu.DownloadFile(photo.Key, target);

            Assert.Equal(pdu.ErrorNone, pdu.ErrorMessage);
            Assert.Equal("photo", File.ReadAllText(target));
        }

        [Fact]
        public void CreateFolderAndUploadFile_WriteOnTheDevice()
        {
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();
            pdu.Init();
            var picturesId = pdu.ReadFileList(0, "", 4, 20, Pictures).First(f => f.Value.EndsWith("Pictures/")).Key;
            var upload = this.WriteFile("local/BeratungVoll.json", "visit");

            var folderId = pdu.CreateFolder(picturesId, "v2_2021-01-02-03-04-05");
            pdu.UploadFile(folderId, upload);

            Assert.Equal(pdu.ErrorNone, pdu.ErrorMessage);
            Assert.Equal("visit", File.ReadAllText(Path.Combine(this.DeviceRoot, "Tab A/Speicher" + Pictures, "v2_2021-01-02-03-04-05/BeratungVoll.json")));
            Assert.Contains(pdu.ReadFileList(0, "", 4, 20, Pictures).Values, f => f.EndsWith("v2_2021-01-02-03-04-05/BeratungVoll.json"));
        }

        [Fact]
        public void ErrorPaths_NoDeviceAndIndexOutOfRange()
        {
            var pdu = new PortableDeviceUtil.PortableDeviceUtil();
            pdu.Init();
            var target = Path.Combine(this.Root, "out.jpg");

            Assert.Empty(pdu.ReadFileList(1, "", 4, 20, Pictures));
            Assert.Equal("", pdu.CreateFolder("DEVICE", "x", -1));
            pdu.DownloadFile("o1", target, 1);
            Assert.False(File.Exists(target));

            pdu.DownloadFile("unknown", target);
            Assert.Equal("DownloadFromDeviceException", pdu.ErrorMessage);

            System.Environment.SetEnvironmentVariable("PORTABLE_DEVICE_ROOT", Path.Combine(this.Root, "missing"));
            var none = new PortableDeviceUtil.PortableDeviceUtil();
            Assert.Equal(0, none.Init());
            Assert.Empty(none.ReadFileList());
            Assert.Equal("", none.CreateFolder("DEVICE", "x"));
        }
    }
}
