using System.IO;
using Xunit;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.Logic;

namespace fendaLia.Tests
{
    /// <summary>
    /// Points the Factory at a data folder of the test, as the program's start does with its own.
    /// </summary>
    public class VisitTestBase : TestFolders
    {
        public const string Meier1 = "Meier_2020-04-30-10-00-00";
        public const string Meier2 = "Meier_2021-05-01-09-30-00";
        public const string Huber = "Huber_2020-06-01-08-00-00";

        public VisitTestBase()
        {
            Assert.True(Factory.TryInit(Path.Combine(this.Root, "data"), out var dataRoot));
            this.DataRoot = dataRoot;
            this.Logic = Factory.CreateVisitLogic();
        }

        public string DataRoot { get; }

        public VisitLogic Logic { get; }

        public static string VisitJson(string owner = "Hof Meier", string boxes = "\"AnzahlHochboxen\": 30, \"AnzahlTiefboxen\": 0")
        {
            return "{ \"ConfigId\": \"Standard\", \"Erfassung\": { \"Betriebsdaten\": { \"Betriebsinhaber\": \"" + owner + "\", "
                + "\"Stallname\": \"Stall Nord\", \"ErfassungsCode\": \"M1\", \"GesamtzahlKuehe\": 120 }, "
                + "\"HaltungManagement\": { " + boxes + " }, \"Tiere\": [ { \"Gewicht\": 600.5 }, { \"Gewicht\": 650 } ] } }";
        }

        /// <summary>
        /// Writes a visit folder of the data folder; returns the folder.
        /// </summary>
        public string WriteVisit(string visitId, string json, string fileName = "BeratungVoll.json")
        {
            return Path.GetDirectoryName(this.WriteFile(Path.Combine("data", "Visits", visitId, fileName), json));
        }
    }
}
