/*
 * Header of an expense claim: who submits it, which service record and vessel it belongs to,
 * status, dates, total and payment details. AddExpenseRequest extends it with the detail lines.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class AddExpenseHeaderRequest
    {
        public string Fullname { get; set; }
        public string CrewId { get; set; }
        public string AccountingId { get; set; }
        /// <summary>
        /// A separate property from ServiceRecordId below, which differs only in letter case; each
        /// holds its own value.
        /// </summary>
        public string ServicerecordId { get; set; }
        public string VesselId { get; set; }
        public string VesselName { get; set; }
        public int? StatusId { get; set; }
        public int? CategoryId { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Nullable, unlike the double Value on each detail line; nothing in this class sums the
        /// lines into this total.
        /// </summary>
        public double? TotalValue { get; set; }
        public string Currency { get; set; }
        public System.DateTime? SubmittedDate { get; set; }
        public System.DateTime? ProcessingDate { get; set; }
        public System.DateTime? ApprovalDate { get; set; }
        public System.DateTime? PaidDate { get; set; }
        public string AssignmentDescription { get; set; }
        public string PCN { get; set; }
        public string RecordOrigin { get; set; }
        public string RankId { get; set; }
        public string RankShortCode { get; set; }
        public string CompanyAccountingId { get; set; }
        public string ServiceRecordId { get; set; }
        public int? PaymentType { get; set; }
        public string PaymentMethodId { get; set; }
        public int? ActivityId { get; set; }
        /// <summary>
        /// Starts false, so a new header goes out as not cancelled unless it is set.
        /// </summary>
        public bool IsCancelled { get; set; } = false;
    }
}
