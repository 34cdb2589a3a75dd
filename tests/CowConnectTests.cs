using System.Collections.Generic;
using fendaLia.CowsAndMore.Bl.BlUtils.Adis;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.DataAnalysis;
using fendaLia.CowsAndMore.Context;
using Xunit;

namespace fendaLia.Tests
{
    public class CowConnectTests : VisitTestBase
    {
        [Fact]
        public void LoadCowConnect_SendsTheSetCredentials_WithoutAnswer_ReadsTheShippedResponse()
        {
            this.WriteVisit(Meier1, VisitJson());
            var consultation = this.Logic.CreateOrUpdateAllVisits()[0].Consultation;
            var listener = StartLocalListener(out var baseUrl);
            var request = listener.GetContextAsync();
            consultation["CowConnect.LkvUrl"] = baseUrl + "/startportalwork";
            consultation["CowConnect.LkvBetriebNr"] = "276099999999999";
            consultation["CowConnect.LkvStallNr"] = "01";
            AppSettings.CowConnectUser = "lkv-nutzer";
            AppSettings.CowConnectPassword = "lkv-kennwort";

            Assert.True(Factory.CreateCowConnectLogic().LoadCowConnect(consultation, out var message), message);

            Assert.True(request.Wait(5000));
            Assert.Equal("Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("lkv-nutzer:lkv-kennwort")), request.Result.Request.Headers["Authorization"]);
            listener.Close();

            Assert.Equal("2024-01-15", consultation["CowConnect.MilchQPlus.Prueftag"]);
            Assert.Equal("120", consultation["CowConnect.MilchQPlus.Grundgesamtheit"]);
            Assert.Equal(new[] { "85", "120", "71" }, new[] { consultation["CowConnect.MilchQPlus.AE.C"], consultation["CowConnect.MilchQPlus.AE.N"], consultation["CowConnect.MilchQPlus.AE.P"] });
            Assert.Equal("22", consultation["CowConnect.MilchQPlus.NTM.P"]);
            Assert.Equal("20", consultation["CowConnect.MilchQPlus.EMM.P"]);
        }

        [Fact]
        public void AdisReader_ReadsValueLinesByTheLastDefinition()
        {
            var text = "DN881103" + "00901030040" + "00100770080" + "\r\n"
                     + "VN881103AE  20240115\r\n"
                     + "DN881103" + "00100770080" + "00901030040" + "00901033051" + "\r\n"
                     + "VN88110320231201NTJ 01234\n"
                     + "VN881103xx\n"
                     + "VN999999ignored\n"
                     + "ZN\n";

            var entities = new AdisReader().Read(text).GetEntities(AdisEntityMilchQplus.Nr).ConvertAll(e => (AdisEntityMilchQplus)e);

            Assert.Equal(3, entities.Count);
            Assert.Equal(AdisEntityMilchQplus.Code.AE, entities[0].CheckCode);
            Assert.Equal(new System.DateTime(2024, 1, 15), entities[0].CheckDate);
            Assert.Equal(AdisEntityMilchQplus.Code.NTJ, entities[1].CheckCode);
            Assert.Equal(new System.DateTime(2023, 12, 1), entities[1].CheckDate);
            Assert.Equal(123.4, entities[1].CheckValue, 6);
            Assert.Equal(0, (int)entities[2].CheckCode);
            Assert.Equal(0, entities[2].CheckValue);
        }

        [Fact]
        public void IndexedPropertyStatistic_AddsTheFunctionsOfEachNumberedGroup()
        {
            var properties = new Dictionary<string, string>
            {
                { "Tiere[0].Gewicht", "600.5" }, { "Tiere[1].Gewicht", "650" }, { "Tiere[2].Gewicht", "" }, { "Tiere[3].Gewicht", "k.A." },
                { "Tiere[0].Name", "Berta" }, { "Herde[Name]", "Nord" }, { "Einzeln", "7" },
            };

            IndexedPropertyStatistic.Calculate(properties, StatisticFunction.All);

            Assert.Equal("2", properties["Tiere[Count].Gewicht"]);
            Assert.Equal("1250.5", properties["Tiere[Sum].Gewicht"]);
            Assert.Equal("600.5", properties["Tiere[Min].Gewicht"]);
            Assert.Equal("650", properties["Tiere[Max].Gewicht"]);
            Assert.Equal("625.25", properties["Tiere[Mean].Gewicht"]);
            Assert.Equal("0", properties["Tiere[Count].Name"]);
            Assert.False(properties.ContainsKey("Tiere[Sum].Name"));
            Assert.Equal(13, properties.Count);
        }
    }
}
