/*
 * Stores the home page's assignment summary as one SQLite row per CrewId in the
 * nextassignmentresponse table, together with display values such as RemainingDaysFontSize.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Summary of the current or next assignment shown on the home page, kept locally by crew id.
    /// </summary>
    [Table("nextassignmentresponse")]
    public class NextAssignmentResponse
    {
        [PrimaryKey]
        public string CrewId { get; set; }

        public string Firstname { get; set; }

        public string CurrentStatus { get; set; }

        public string CurrentFriendlyStatus { get; set; }

        public bool? IsEmbark { get; set; }

        public string AssignmentId { get; set; }

        public string VesselName { get; set; }

        public string Rank { get; set; }

        public string PortLocation { get; set; }

        /// <summary>
        /// SignDate and RemainingDays are stored as text, not as a date and a number.
        /// </summary>
        public string SignDate { get; set; }

        public int? Loc { get; set; }

        public string RemainingDays { get; set; }

        public double RemainingDaysFontSize { get; set; }

        public int AttachmentCount { get; set; }

        public bool ShowAttachmentCount { get; set; }

        public int ServiceAttachmentCount { get; set; }

        public bool ShowServiceAttachmentCount { get; set; }

        /// <summary>
        /// The two Assignment objects are marked Ignore, so they get no column and are null on a
        /// row read back from the table.
        /// </summary>
        [Ignore]
        public Assignment CurrentAssignment { get; set; }

        [Ignore]
        public Assignment NextAssignment { get; set; }
    }
}
