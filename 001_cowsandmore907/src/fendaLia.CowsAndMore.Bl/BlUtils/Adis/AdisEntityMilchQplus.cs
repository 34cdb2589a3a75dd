using System;
using System.Globalization;

namespace fendaLia.CowsAndMore.Bl.BlUtils.Adis
    {
    /// <summary>
    /// A milchQplus figure of the LKV's answer (entity 881103): one figure of one check day.
    /// </summary>
    public class AdisEntityMilchQplus : AdisEntity
        {
        public const string Nr = "881103";

        public const string ItemCheckDate = "00100770";     // Prüftag, yyyyMMdd
        public const string ItemCheckCode = "00901030";     // Kennzahl (Code)
        public const string ItemCheckCount = "00901031";    // Anzahl der Tiere mit dem Merkmal
        public const string ItemCheckTotal = "00901032";    // Grundgesamtheit
        public const string ItemCheckValue = "00901033";    // Anteil in %

        /// <summary>
        /// The figures: eutergesund, chronisch euterkrank, Neuinfektion (Laktation), Neuinfektion und Heilung (Trockenperiode)
        /// und Erstlaktierendenmastitis, each for the check (M) or the year (J).
        /// </summary>
        public enum Code
            {
            AE = 1, AC, NL, NTJ, NTM, HTJ, HTM, EMJ, EMM
            }

        public AdisEntityMilchQplus ()
            : base (Nr)
            {
            }

        public Code CheckCode
            {
            get { return Enum.TryParse (GetString (ItemCheckCode), true, out Code code) && Enum.IsDefined (typeof (Code), code) ? code : 0; }
            }

        public DateTime CheckDate
            {
            get { return DateTime.TryParseExact (GetString (ItemCheckDate), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue; }
            }

        public int CheckCount { get { return (int)GetNumber (ItemCheckCount); } }

        public int CheckTotal { get { return (int)GetNumber (ItemCheckTotal); } }

        public double CheckValue { get { return GetNumber (ItemCheckValue); } }
        }
    }
