using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using fendaLia.CowsAndMore.Context;
using Xunit;

namespace fendaLia.Tests
{
    public class ServerSyncTests : VisitTestBase
    {
        [Fact]
        public void DownloadVisitsFromServer_FetchesTheNewVisitsOfEachLicence()
        {
            this.WriteFile("store/hof1/" + Meier1 + ".json", VisitJson());
            this.WriteFile("store/hof1/" + Huber + ".json", VisitJson("Hof Huber"));
            this.WriteFile("store/hof2/" + Meier2 + ".json", VisitJson());
            var listener = StartLocalListener(out var baseUrl);
            var server = Task.Run(() => DataStore.DataStore.Serve(listener, Path.Combine(this.Root, "store")));
            try
            {
                AppSettings.DataStoreUrl = baseUrl + "/aw/datastore";
                // the first request under Mono can outlast the sync's 1 s timeout: warm the HTTP stack up first
                new WebClient().DownloadString(AppSettings.DataStoreUrl + "?license=hof1&action=query");
                AppSettings.LicenseList = new StringCollection { "hof1|geheim" };

                Assert.Equal(2, this.Logic.DownloadVisitsFromServer());
                Assert.Equal(VisitJson("Hof Huber"), File.ReadAllText(Path.Combine(this.DataRoot, "Visits", Huber, "BeratungAnonym.json")));
                Assert.Equal(2, this.Logic.CreateOrUpdateAllVisits().Count);
                Assert.Equal(0, this.Logic.DownloadVisitsFromServer());

                AppSettings.LicenseList = new StringCollection { "unbekannt|x" };
                Assert.Equal(0, this.Logic.DownloadVisitsFromServer());
                Assert.False(Directory.Exists(Path.Combine(this.DataRoot, "Visits", Meier2)));
            }
            finally
            {
                listener.Close();
                server.Wait(5000);
            }
        }
    }
}
