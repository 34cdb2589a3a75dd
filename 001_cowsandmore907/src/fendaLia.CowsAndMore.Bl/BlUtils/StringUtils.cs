using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    public static class StringUtils
        {
        public static bool HasContent (this string raw)
            {
            return !string.IsNullOrWhiteSpace (raw);
            }

        /// <summary>
        /// Gets a string of defined length beginning on given index.
        /// </summary>
        /// <param name="raw">The raw.</param>
        /// <param name="startIdx">Index of the start.</param>
        /// <param name="length">The length.</param>
        /// <returns>An empty string if parameters are not valid, e.g. length is negative.</returns>
        public static string SubString (string raw, int startIdx, int length)
            {
            return SubRange (raw, startIdx, startIdx + length - 1);
            }

        /// <summary>
        /// Gets a string in defined range.
        /// </summary>
        /// <param name="raw">The raw.</param>
        /// <param name="startIdx">Index of the start.</param>
        /// <param name="endIdx">Index of the end.</param>
        /// <returns>An empty string if parameters are not valid, e.g. length is negative or indices too large.</returns>
        public static string SubRange (string raw, int startIdx, int endIdx)
            {
            if (endIdx < startIdx)
                return string.Empty;
            if (endIdx < 0)
                return string.Empty;
            if (startIdx > raw.Length - 1)
                return string.Empty;
            startIdx = NumberUtils.EnsureRange (startIdx, 0, raw.Length - 1);
            endIdx = NumberUtils.EnsureRange (endIdx, 0, raw.Length - 1);
            return raw.Substring (startIdx, endIdx - startIdx + 1);
            }

        /// <summary>
        /// Filters the letter digit allowed.
        /// </summary>
        /// <param name="raw">The raw string to filter.</param>
        /// <param name="allowedChars">The allowed chars.</param>
        /// <param name="convertLineBreak">if set to <c>true</c> [convert line break]. line breaks are removed instead.</param>
        /// <returns>The filtered string. Contains letters or digits or one of the allowed chars only</returns>
        public static string FilterLetterDigitAllowed (this string raw, char[] allowedChars = null, bool convertLineBreak = false)
            {
            if (string.IsNullOrWhiteSpace (raw))
                return "";

            if (allowedChars == null)
                allowedChars = new char[] {};

            if (convertLineBreak)
                {
                raw = raw.Replace (@"\n", "\n"); // foo\nbar --> foo<CrLF>bar
                raw = raw.Replace (@"\r", ""); // foo\r\nbar --> foo\CrLF>bar
                }
            var tmp = new StringBuilder (raw.Length);
            foreach (var c in raw.ToCharArray ())
                {
                if (char.IsLetterOrDigit (c))
                    {
                    tmp.Append (c);
                    continue;
                    }
                if (allowedChars.Contains (c))
                    tmp.Append (c);
                else if (convertLineBreak && '\n' == c)
                    tmp.Append (Environment.NewLine);
                }
            return tmp.ToString ();
            }

        /// <summary>
        /// Filters out the forbidden chars and control chars from string.
        /// </summary>
        /// <param name="raw">The raw.</param>
        /// <param name="forbiddenChars">The forbidden chars.</param>
        /// <param name="removeControls">if set to <c>true</c> [remove controls].</param>
        /// <returns></returns>
        public static string FilterForbidden (string raw, char[] forbiddenChars, bool removeControls)
            {
            if (string.IsNullOrWhiteSpace (raw))
                return "";
            var tmp = new StringBuilder (raw.Length);
            foreach (var c in raw.ToCharArray ())
                {
                if (forbiddenChars.Contains (c))
                    continue;
                if (removeControls && char.IsControl (c))
                    continue;
                tmp.Append (c);
                }
            return tmp.ToString ();
            }

        /// <summary>
        /// Converts the numeric string from one number format to another culture settings (swaps e.g. '.' to ','.
        /// </summary>
        /// <param name="raw">The raw string</param>
        /// <param name="fromChar">The number format char to replace </param>
        /// <param name="toChar">To char.</param>
        /// <returns>New number format. In case of a not numeric value, raw string will be returned.</returns>
        public static string ConvertNumberFormat (string raw, char fromChar, char toChar)
            {
            if (string.IsNullOrWhiteSpace (raw))
                return "";
            double d;
            if (!double.TryParse (raw, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                return raw;
                }
            return raw.Replace (fromChar, toChar);
            }
        }
    }
