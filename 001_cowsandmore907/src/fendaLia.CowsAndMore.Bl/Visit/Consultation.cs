using System.Collections.Generic;

namespace fendaLia.CowsAndMore.Bl.Visit
{
    /// <summary>
    /// The consultation of a visit: the properties of its JSON file.
    /// </summary>
    public class Consultation
    {
        public Consultation(string consultationId)
        {
            this.ConsultationId = consultationId;
            this.Properties = new Dictionary<string, string>();
        }

        public string ConsultationId { get; }
        public string ConfigId { get; set; }
        public string FarmName { get; set; }
        public string VisitShort { get; set; }
        public IDictionary<string, string> Properties { get; }

        /// <summary>
        /// A property's value, "" for a missing key.
        /// </summary>
        public string this[string key]
        {
            get { return BlUtils.PropertyUtils.GetString(this.Properties, key); }
            set { BlUtils.PropertyUtils.Set(this.Properties, key, value); }
        }
    }
}
