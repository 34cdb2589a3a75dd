using System.Collections.Generic;
using System.Globalization;

namespace fendaLia.CowsAndMore.Bl.BlUtils
    {
    // Siehe https://stackoverflow.com/questions/13819949/what-is-best-practice-for-parsing-and-reading-a-url-in-the-browser
    public static class PropertyUtils
        {
        /// <summary>
        /// Remove element from dictionary
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="key"></param>
        public static void Del (IDictionary<string, string> properties, string key)
            {
            if (string.IsNullOrWhiteSpace (key))
                return;

            if (properties.ContainsKey (key))
                {
                properties.Remove (key);
                }
            }

        /// <summary>
        /// Sets a value. Konst means, if key does not exists it will be added.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns>dem übergebenen value</returns>
        public static string Set (IDictionary<string, string> properties, string key, string value)
            {
            if (string.IsNullOrWhiteSpace (key))
                return null;
            if (properties.ContainsKey (key))
                {
                properties[key] = value;
                }
            else
                {
                properties.Add (key, value);
                }
            return value;
            }

        /// <summary>
        /// Gets a string value or an empty string "" if not found (like normal string indexing dictionary).
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="key"></param>
        /// <param name="valueStandard"></param>
        /// <returns>the string if found in the dictionary, or "" if not.</returns>
        public static string GetString (IDictionary<string, string> properties, string key, string valueStandard = "")
            {
            if (string.IsNullOrWhiteSpace (key))
                return valueStandard;
            if (!properties.ContainsKey (key))
                return valueStandard;
            return properties[key];
            }

        /// <summary>
        /// Gets a integer value or the standard value if not found (like normal string indexing dictionary).
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="key"></param>
        /// <param name="valueStandard"></param>
        /// <returns>the integer numeric value if found in the dictionary, or the standard value, if not.</returns>
        public static int GetInt32 (IDictionary<string, string> properties, string key, int valueStandard = 0)
            {
            if (string.IsNullOrWhiteSpace (key))
                return valueStandard;
            if (!properties.ContainsKey (key))
                return valueStandard;
            return NumberUtils.GetInt32 (properties[key], valueStandard);
            }

        /// <summary>
        /// Gets a boolean value or "FALSE" if not found (like normal string indexing dictionary).
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="key"></param>
        /// <param name="valueStandard"></param>
        /// <returns>
        /// the boolean value if found in the dictionary, or False if not.
        /// If the value is Null, WhiteSpace or can't be converted, value true will be returned if first char is 't T 1 2 3 4 5 6 7 8 9' else false
        /// </returns>
        public static bool GetBoolean (IDictionary<string, string> properties, string key, bool valueStandard = false)
            {
            if (string.IsNullOrWhiteSpace (key))
                return valueStandard;
            if (!properties.ContainsKey (key))
                return valueStandard;
            return NumberUtils.GetBoolean (properties[key], valueStandard);
            }

        /// <summary>
        /// Results from key checks.
        /// </summary>
        /// <seealso cref="System.Enum" />
        [System.Flags]
        public enum PropertyKinds
            {
            /// <summary>
            /// Nothing was checked
            /// </summary>
            None = 0,

            /// <summary>
            /// Simple Key (like "PropertyName")
            /// </summary>
            Simple = 1 << 0,

            /// <summary>
            /// Numeric Indexed Key (like "PropertyName[12]")
            /// </summary>
            IndexedNumber = 1 << 1,

            /// <summary>
            /// Special Indexed Key (like "PropertyName[Index]")
            /// </summary>
            IndexedFunc = 1 << 2,

            /// <summary>
            /// Indexed Keys (both kinds)
            /// </summary>
            Indexed = IndexedNumber | IndexedFunc,

            /// <summary>
            /// Flat Key (similar to http-posts)
            /// </summary>
            Flat = Simple | IndexedFunc,

            /// <summary>
            /// All kind of keys.
            /// </summary>
            All = Simple | IndexedNumber | IndexedFunc
            }

        /// <summary>
        /// Gets the kind of property key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static PropertyKinds GetKind (string key)
            {
            string keyPrefix = null;
            string keyIndex = null;
            string keyPostfix = null;

            int indexNumber = -1;

            if (!TrySplitKey (key, ref keyPrefix, ref keyIndex, ref keyPostfix))
                {
                return PropertyKinds.Simple;
                }

            if (TryGetIndexNumber (keyIndex, ref indexNumber))
                {
                return PropertyKinds.IndexedNumber;
                }

            return PropertyKinds.IndexedFunc;
            }

        /// <summary>
        /// Gets the normalized key. Each index key will be replaced by "[]". So for a list of "PropertyName[XXX]", "PropertyName[12]", "PropertyName[4]" are returned and "PropertyName" always.
        /// Use this before sorting and display (ascending sort e.g. "[0] - [9]" before "[10]", so use GetIndexedPropertyComparison for this or convert index keys to 6-digit numbers.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="kinds">The kinds.</param>
        /// <returns>
        /// Normalized Key or null, if not matched by kind.
        /// </returns>
        public static string GetNormalizedKey (string key, PropertyKinds kinds)
            {
            var keyKind = GetKind (key);
            if (!kinds.HasFlag (keyKind))
                return null;
            if (keyKind == PropertyKinds.Simple)
                return key;

            string keyPrefix = null;
            string keyIndex = null;
            string keyPostfix = null;
            TrySplitKey (key, ref keyPrefix, ref keyIndex, ref keyPostfix);
            return keyPrefix + "[]" + keyPostfix;
            }

        /// <summary>
        /// Joins the key.
        /// </summary>
        /// <param name="keyPrefix">The key prefix.</param>
        /// <param name="keyIndex">Index of the key.</param>
        /// <param name="keyPostfix">The key postfix.</param>
        /// <returns></returns>
        public static string JoinKey (string keyPrefix, string keyIndex, string keyPostfix)
            {
            return $"{keyPrefix}[{keyIndex}]{keyPostfix}";
            }

        /// <summary>
        /// Tries the split key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="keyPrefix">The key prefix.</param>
        /// <param name="keyIndex">Index of the key.</param>
        /// <param name="keyPostfix">The key postfix.</param>
        /// <returns></returns>
        public static bool TrySplitKey (string key, ref string keyPrefix, ref string keyIndex, ref string keyPostfix)
            {
            if (string.IsNullOrWhiteSpace (key))
                return false;

            int idxSquareBracketsBeginn = key.IndexOf ("[", System.StringComparison.Ordinal);
            int idxSquareBracketsEnd = key.IndexOf ("]", System.StringComparison.Ordinal);

            if (idxSquareBracketsBeginn < 0 || idxSquareBracketsEnd < 0)
                return false;

            if (idxSquareBracketsEnd <= idxSquareBracketsBeginn)
                return false;

            keyPrefix = key.Substring (0, idxSquareBracketsBeginn);
            keyIndex = key.Substring (idxSquareBracketsBeginn + 1, idxSquareBracketsEnd - idxSquareBracketsBeginn - 1);
            keyPostfix = key.Substring (idxSquareBracketsEnd + 1);
            return true;
            }

        /// <summary>
        /// Tries to parse the index key as integer value.
        /// </summary>
        /// <param name="keyIndex">Index of the key.</param>
        /// <param name="indexNumber">The index number.</param>
        /// <returns></returns>
        public static bool TryGetIndexNumber (string keyIndex, ref int indexNumber)
            {
            int number;
            if (int.TryParse (keyIndex,
                              NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                              Context.AppContext.Culture,
                              out number))
                {
                indexNumber = number;
                return true;
                }
            return false;
            }

        /// <summary>
        /// Gets a comparison for sorting Listboxes. Converts numeric index to numeric string for correct alphabetical sorting e.g. [0]-[9] but not [10] (before [2])
        /// </summary>
        /// <returns></returns>
        public static System.Comparison<string> GetIndexedPropertyComparison ()
            {
            return (x, y) =>
            {
            string keyA = GetSortableKey (x);
            string keyB = GetSortableKey (y);
            return string.Compare (keyA, keyB, System.StringComparison.Ordinal);
            };
            }

        // converts numeric index to numeric string for correct alphabetical sorting e.g. [0]-[9] but not [10] (before [2])
        private static string GetSortableKey (string key)
            {
            string keyPrefix = null;
            string keyIndex = null;
            string keyPostfix = null;

            int indexNumber = -1;

            if (!TrySplitKey (key, ref keyPrefix, ref keyIndex, ref keyPostfix))
                {
                return key;
                }

            if (TryGetIndexNumber (keyIndex, ref indexNumber))
                {
                return $"{keyPrefix}{keyPostfix}[{indexNumber:000000}]";
                }

            return $"{keyPrefix}{keyPostfix}[{keyIndex}]";
            }

        /// <summary>
        /// Filter properties by kind.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="kinds">The kinds.</param>
        /// <returns></returns>
        public static IDictionary<string, string> Filter (IDictionary<string, string> properties, PropertyKinds kinds)
            {
            IDictionary<string, string> toRet = new Dictionary<string, string> (properties.Count);
            foreach (string key in properties.Keys)
                {
                if (string.IsNullOrWhiteSpace (key))
                    continue;
                var keyKind = GetKind (key);
                if (kinds.HasFlag (keyKind))
                    {
                    Set (toRet, key, properties[key]);
                    }
                }
            return toRet;
            }
        }
    }
