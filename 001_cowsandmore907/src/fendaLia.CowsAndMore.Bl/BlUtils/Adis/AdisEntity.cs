using System.Collections.Generic;
using System.Globalization;

namespace fendaLia.CowsAndMore.Bl.BlUtils.Adis
    {
    /// <summary>
    /// One value line of an ADIS entity: the values by item number.
    /// </summary>
    public class AdisEntity
        {
        private readonly Dictionary<string, string> values = new Dictionary<string, string> ();
        private readonly Dictionary<string, int> decimals = new Dictionary<string, int> ();

        public AdisEntity (string entityNr)
            {
            EntityNr = entityNr;
            }

        public string EntityNr { get; }

        public void SetValue (string itemNr, string value, int decimalCount)
            {
            values[itemNr] = value;
            decimals[itemNr] = decimalCount;
            }

        /// <summary>
        /// The item's value without padding, "" if missing.
        /// </summary>
        public string GetString (string itemNr)
            {
            return values.TryGetValue (itemNr, out var value) ? value.Trim () : "";
            }

        /// <summary>
        /// The item's number, shifted by its decimals (value "01234" with one decimal is 123.4); 0 if not a number.
        /// </summary>
        public double GetNumber (string itemNr)
            {
            if (!long.TryParse (GetString (itemNr), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var number))
                return 0;
            decimals.TryGetValue (itemNr, out var decimalCount);
            return number / System.Math.Pow (10, decimalCount);
            }
        }
    }
