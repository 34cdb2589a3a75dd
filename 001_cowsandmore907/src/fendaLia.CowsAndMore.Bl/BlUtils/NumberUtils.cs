using System;
using System.Globalization;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    public static class NumberUtils
        {
        /// <summary>
        /// Ensures the range setting max or/and min if value is too small/large.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns></returns>
        public static int EnsureRange (int val, int min, int max)
            {
            // Max runs before Min, so when min exceeds max the result is max: val 5, min 10, max 3
            // gives 3.
            val = Math.Max (val, min);
            val = Math.Min (val, max);
            return val;
            }

        /// <summary>
        /// Ensures the range setting max or/and min if value is too small/large.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns></returns>
        public static double EnsureRange (double val, double min, double max)
            {
            // Same order as the int overload. A NaN val stays NaN because Math.Max and Math.Min
            // return NaN for a NaN argument.
            val = Math.Max (val, min);
            val = Math.Min (val, max);
            return val;
            }

        /// <summary>
        /// Rounds the specified value.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="precision">The precision.</param>
        /// <returns></returns>
        public static double Round (double val, double precision)
            {
            // Rounds half up to the nearest multiple of precision: 2.37 with 0.5 gives floor(4.74
            // + 0.5) * 0.5 = 2.5. Halves go toward positive infinity, so -2.5 with 1 gives -2. A
            // precision of zero yields NaN.
            val /= precision;
            val += 0.5;
            val = Math.Floor (val);
            val *= precision;
            return val;
            }

        // Number convert utils.
        // Siehe auch
        // https://developer.android.com/studio/write/string-localization.html#positional_specifiers_vs_formatted_strings
        // https://developer.android.com/studio/write/string-localization.html
        // https://docs.microsoft.com/en-us/dotnet/standard/base-types/formatting-types
        /// <summary>
        /// Gets the int32 value from string or standard value.
        /// </summary>
        /// <param name="numberText">The number text.</param>
        /// <param name="standard">The standard.</param>
        /// <returns></returns>
        public static int GetInt32 (string numberText, int standard = 0)
            {
            int number;
            // Invariant culture with NumberStyles.Integer accepts surrounding whitespace and a
            // leading sign, but not group separators. Null, overflowing or malformed text gives
            // standard.
            if (int.TryParse (numberText, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                return number;
                }
            return standard;
            }

        public static int GetInt32 (char digit, int standard = 0)
            {
            int number;
            if (char.IsDigit (digit))
                {
                // Maps '0'..'9' to 0..9, e.g. '7' gives 7.
                number = Convert.ToInt32 (digit) - Convert.ToInt32 ('0');
                }
            else
                {
                number = standard;
                }
            return number;
            }

        /// <summary>
        /// Gets the double.
        /// </summary>
        /// <param name="numberText">The number text.</param>
        /// <param name="standard">The standard.</param>
        /// <returns></returns>
        public static double GetDouble (string numberText, double standard = double.NaN)
            {
            // The comma becomes the decimal point, so "3,5" parses as 3.5. Text with both
            // separators, such as "1,234.5", then fails and gives standard. numberText must not be
            // null.
            numberText = numberText.Replace (',', '.');
            double number;
            if (double.TryParse (numberText, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                return number;
                }
            return standard;
            }

        /// <summary>
        /// Gets the decimal.
        /// </summary>
        /// <param name="numberText">The number text.</param>
        /// <param name="standard">The standard.</param>
        /// <returns></returns>
        public static decimal GetDecimal (string numberText, decimal standard = 0)
            {
            // Same comma handling as GetDouble. The standard defaults to 0 because decimal has no
            // NaN.
            numberText = numberText.Replace (',', '.');
            decimal number;
            if (decimal.TryParse (numberText, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                return number;
                }
            return standard;
            }

        // Values that are automatically tranlated to a true boolean value 1,t,T,2... See MSDN for boolean converter...
        private static readonly char[] trueValues = "tT123456789".ToCharArray ();

        // Pre Check: Does string starts with a true value?
        // Can be used to convert numbers, too: "0" is the only value that results "false"...
        /// <summary>
        /// Gets the boolean.
        /// </summary>
        /// <param name="numberText">The number text.</param>
        /// <param name="standard">The standard.</param>
        /// <returns></returns>
        public static bool GetBoolean (string numberText, bool standard = false)
            {
            // Only null, empty or whitespace text returns standard. Any other unmatched text
            // returns false.
            if (string.IsNullOrWhiteSpace (numberText))
                return standard;
            // Only the first non-blank character counts: "true", " 1" and "10" give true, while
            // "0", "false" and "-1" give false. The check above guarantees TrimStart leaves at
            // least one character.
            if (System.Array.IndexOf (trueValues, numberText.TrimStart ()[0]) >= 0)
                {
                return true;
                }
            return false;
            }
        }
    }
