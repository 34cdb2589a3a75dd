using System;
using System.Collections.Generic;
using System.Globalization;

namespace fendaLia.CowsAndMore.Bl.Visit
{
    /// <summary>
    /// A visit: its folder name (VisitId) is the farm id, the separator and the visit time.
    /// </summary>
    public class VisitFrame : IComparable<VisitFrame>
    {
        public static readonly char VisitSeparator = '_';

        public static readonly string VisitDtFormat = "yyyy-MM-dd-HH-mm-ss";

        public VisitFrame(string farmId, DateTime visitDateTime)
        {
            this.FarmId = farmId;
            this.FarmName = farmId;
            this.VisitDateTime = visitDateTime;
            this.VisitId = farmId + VisitSeparator + visitDateTime.ToString(VisitDtFormat, CultureInfo.InvariantCulture);
            this.Consultation = new Consultation(this.VisitId);
            this.Images = new List<VisitImage>();
        }

        public string VisitId { get; }
        public DateTime VisitDateTime { get; }
        public string FarmId { get; }
        public string FarmName { get; set; }
        public string VisitShort { get; set; }
        public string FarmPartName { get; set; }
        public string FarmPartKind { get; set; }
        public Consultation Consultation { get; }
        public List<VisitImage> Images { get; }

        /// <summary>
        /// By farm, then by time: the visits of one farm follow each other.
        /// </summary>
        public int CompareTo(VisitFrame other)
        {
            int result = string.CompareOrdinal(this.FarmId, other?.FarmId);
            return result != 0 ? result : this.VisitDateTime.CompareTo(other.VisitDateTime);
        }

        public override string ToString()
        {
            return this.VisitId;
        }
    }
}
