using System;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// An assignment offered to the crew member ("NAN"), awaiting acceptance or rejection. Kept
    /// locally by crew id.
    /// </summary>
    [Table("pencilledassignments")]
    public class PencilledAssignments
    {
        [PrimaryKey]
        public string CrewAssignmentId { get; set; }

        public string CrewId { get; set; }

        public string VesselName { get; set; }

        public string Rank { get; set; }

        public DateTime? SignOnDate { get; set; }

        public int? Loc { get; set; }

        public DateTime OfferExpiry { get; set; }

        public string OfferExpiryExpectedFormat { get; set; }

        public string RemainingDay { get; set; }

        public string ResponseTypeDescription { get; set; }
    }
}
