using System.Linq;
using System.Text;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    public static class IdUtils
        {
        private static readonly char[] allowedIdChars = new[] { '+', '-', '(', ')', '_' };
        private static readonly char[] allowedIdxChars = new[] { '[', ']' };

        /// <summary>
        /// Converts text to a valid string which is used for identifiers and filenames. Is used by the wiki.
        /// </summary>
        /// <param name="raw"></param>
        /// <param name="allowIdx"></param>
        /// <returns>Characters[0-9], Characters [a-Z], Whitespace to underscore "_" and "+","-","_" and optional [ or ], if index marker is allowed</returns>
        public static string CreateId (string raw, bool allowIdx=false)
            {
            if (string.IsNullOrWhiteSpace (raw))
                return "";
            var tmp = new StringBuilder (raw.Length);
            foreach (var c in raw.ToCharArray ())
                {
                if (char.IsLetterOrDigit (c))
                    {
                    tmp.Append (c);
                    continue;
                    }
                if (allowedIdChars.Contains (c))
                    {
                    tmp.Append (c);
                    continue;
                    }
                if (char.IsWhiteSpace (c))
                    {
                    tmp.Append ('_');
                    continue;
                    }
                if (allowIdx && allowedIdxChars.Contains (c))
                    {
                    tmp.Append (c);
                    continue;
                    }
                }
            return tmp.ToString ();
            }
        }
    }
