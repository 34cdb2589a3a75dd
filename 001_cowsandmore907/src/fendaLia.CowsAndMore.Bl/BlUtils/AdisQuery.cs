/*
 * Builds the text of a MILCHQPLUS query as one multi-line string, without sending it. Fixed header
 * and trailer lines frame a single QN line whose fields are filled by composite formatting. Both
 * overloads ask for the 360 days up to today. They differ in which identifiers they place in the
 * QN line.
 */
using fendaLia.CowsAndMore.Context;
using System;
using System.Text;

namespace fendaLia.CowsAndMore.Bl.BlUtils
{
    /// <summary>
    /// Diese Klasse erlaubt Befehle von ADIS abzusetzen.
    ///
    /// https://de.wikipedia.org/wiki/Automatisierter_Datenaustausch_im_Informationssystem
    /// </summary>
    public class AdisQuery
    {
        public AdisQuery()
        {
        }

        //---------------------

        public void Config()
        {
        }

        /// <summary>
        /// Builds the query for a single identifier. The hard-coded bst "5" fills the one-character
        /// slot that follows the identifier. Every line, including the last, ends with
        /// Environment.NewLine.
        /// </summary>
        public static string CreateMilchQplusQuery(string hitNr)
        {
            var bst = "5";
            var dtTo = DateTime.Today;
            // DateTime.Today has no time part, so the window runs from midnight 360 days ago to
            // midnight today.
            var dtFrom = dtTo - new TimeSpan(360, 0, 0, 0);

            var s = new StringBuilder(500);
            s.AppendLine(@"DH9900010000000008000900002080009000030800090000406000900005010009000062400090000724000900008080009000090800090001001000900011100");
            s.AppendLine(@"VH990001DD:     1996    20180221143000 Manuell erstellt        ????????????????????????????????AGRO2018???????????");
            s.AppendLine(@"TN");
            s.AppendLine(@"QO88110200901021150MILCHQPLUS     ");
            // {0,-15} left-aligns hitNr and pads it with spaces to 15 characters, so a
            // 12-character number gets 3 trailing spaces. A longer value is written in full, which
            // shifts every later field. Both dates are written as eight digits, yyyyMMdd.
            s.AppendFormat(@"QN88110200901021150MILCHQPLUS     00800004150{0,-15}00800001010{1, -1}00100775080{2,-8:yyyyMMdd}00100776080{3,-8:yyyyMMdd}", hitNr, bst, dtFrom, dtTo);
            // AppendFormat adds no line break, so this call ends the QN line before the trailer
            // lines.
            s.AppendLine();
            s.AppendLine(@"TN");
            s.AppendLine(@"ZN");

            return s.ToString();
        }

        /// <summary>
        /// Here betriebsstaetteNr takes the one-character slot and bst moves to an extra field
        /// padded to two characters, so "3" becomes "3 ".
        /// </summary>
        public static string CreateMilchQplusQuery(string mlpNr, string betriebsstaetteNr)
        {
            var bst = "3";              // 3=MLP-Prüfung;    Betriebsstall:  5=Stallprüfung; 3=MLP-Prüfung
            var dtTo = DateTime.Today;
            var dtFrom = dtTo - new TimeSpan(360, 0, 0, 0);

            var s = new StringBuilder(500);
            s.AppendLine(@"DH9900010000000008000900002080009000030800090000406000900005010009000062400090000724000900008080009000090800090001001000900011100");
            s.AppendLine(@"VH990001DD:     1996    20180221143000 Manuell erstellt        ????????????????????????????????AGRO2018???????????");
            s.AppendLine(@"TN");
            s.AppendLine(@"QO88110200901021150MILCHQPLUS     ");
            // A width of 1 only pads an empty value. A longer betriebsstaetteNr is written in full
            // and pushes the date fields to the right.
            s.AppendFormat(@"QN88110200901021150MILCHQPLUS     00800004150{0,-15}00800001010{1, -1}00800043020{2,-2}00100775080{3,-8:yyyyMMdd}00100776080{4,-8:yyyyMMdd}", mlpNr, betriebsstaetteNr, bst, dtFrom, dtTo);
            s.AppendLine();
            s.AppendLine(@"TN");
            s.AppendLine(@"ZN");

            return s.ToString();
        }

        //=====================
    }
}
