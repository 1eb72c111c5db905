/*
 * Carries one expense claim and its list of items; it has no SQLite attributes, so it is not a
 * local table.
 */
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// An expense claim with its items.
    /// </summary>
    public class ExpenseHeader
    {
        public int Id { get; set; }

        public string CrewId { get; set; }

        public string Fullname { get; set; }

        public string PCN { get; set; }

        public string ServicerecordId { get; set; }

        public string ServiceRecordId { get; set; }

        public string AssignmentDescription { get; set; }

        public string VesselId { get; set; }

        public string VesselName { get; set; }

        /// <summary>
        /// StatusId, CategoryId and ActivityId are nullable, so null means that no value was given,
        /// not zero.
        /// </summary>
        public int? StatusId { get; set; }

        public int? CategoryId { get; set; }

        public int? ActivityId { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// TotalValue is null when no total is known, and its amount is in the Currency text.
        /// </summary>
        public double? TotalValue { get; set; }

        public string Currency { get; set; }

        /// <summary>
        /// A plain count kept apart from Details, and nothing here keeps it equal to Details.Count.
        /// </summary>
        public int DetailItems { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? SubmittedDate { get; set; }

        public DateTime? ApprovalDate { get; set; }

        public int? PaymentType { get; set; }

        public string PaymentMethodId { get; set; }

        public bool IsHistorical { get; set; }

        public List<ExpenseDetail> Details { get; set; }
    }
}
