/*
 * Two-way value converter that shows a string in space-separated groups and can force upper or
 * lower case. Convert strips existing spaces, applies case and then regroups. ConvertBack only
 * strips spaces and applies case, so the bound source holds the ungrouped text. The converter
 * parameter controls both: its first character is the group length, and a later U or L picks the
 * case.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    [ValueConversion(typeof(string), typeof(string))]
    public class ConverterStringIntoGroups : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string wertString = value?.ToString();
            string parmString = parameter.ToString();
            wertString = UngroupText(wertString);

            // The letter only counts after the first character; for example, parameter "4U"
            // upper-cases. If both U and L appear, U wins.
            if (parmString.IndexOf("U", StringComparison.OrdinalIgnoreCase) > 0)
            {
                wertString = wertString.ToUpperInvariant();
            }
            else if (parmString.IndexOf("L", StringComparison.OrdinalIgnoreCase) > 0)
            {
                wertString = wertString.ToLowerInvariant();
            }

            int groupLen = 4;
            try
            {
                // A non-digit first character throws, and the exception is swallowed, leaving the
                // default length of 4.
                groupLen = System.Convert.ToInt32(parmString.Substring(0, 1));
            }
            catch (Exception) { }

            wertString = GroupText(wertString, groupLen);
            return wertString;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string wertString = value.ToString();
            string parmString = parameter.ToString();
            wertString = UngroupText(wertString);

            if (parmString.IndexOf("U", StringComparison.OrdinalIgnoreCase) > 0)
            {
                wertString = wertString.ToUpperInvariant();
            }
            else if (parmString.IndexOf("L", StringComparison.OrdinalIgnoreCase) > 0)
            {
                wertString = wertString.ToLowerInvariant();
            }

            return wertString;
        }

        static string UngroupText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "";
            }

            text = text.Replace(" ", "");
            return text;
        }

        static string GroupText(string rawText, int groupLen)
        {
            if (string.IsNullOrWhiteSpace(rawText))
            {
                return "";
            }

            string result = "";
            int i = 0;
            // The loop stops while a full group would still reach the end, so no trailing space is
            // added: "ABCDEFGHIJ" with 4 gives "ABCD EFGH IJ", and "ABCDEFGH" gives "ABCD EFGH".
            for (; i + groupLen < rawText.Length; i += groupLen)
            {
                result += rawText.Substring(i, groupLen) + " ";
            }

            result += rawText.Substring(i);
            return result;
        }
    }
}
