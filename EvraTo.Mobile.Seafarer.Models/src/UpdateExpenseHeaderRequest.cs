/*
 * Request body for an expense claim header. It gives who claims (crew, rank, vessel), the claim's
 * status, category, total value and currency, and how it is paid. Nullable values such as
 * StatusId, TotalValue and SubmittedDate can stay unset.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateExpenseHeaderRequest
    {
        /// <summary>
        /// Non-nullable, so an unset Id goes out as 0.
        /// </summary>
        public int Id { get; set; }
        public string Fullname { get; set; }
        public string CrewId { get; set; }
        public string AccountingId { get; set; }
        public string PCN { get; set; }
        public string VesselId { get; set; }
        public string VesselName { get; set; }
        public int? StatusId { get; set; }
        public int? CategoryId { get; set; }
        public string Comments { get; set; }
        public double? TotalValue { get; set; }
        public string Currency { get; set; }
        public DateTime? SubmittedDate { get; set; }
        /// <summary>
        /// Plain bool, so it is false unless set.
        /// </summary>
        public bool IsCancelled { get; set; }
        public string AssignmentDescription { get; set; }
        public int? ActivityId { get; set; }
        public string RecordOrigin { get; set; }
        public string RankId { get; set; }
        public string RankShortCode { get; set; }
        public string CompanyAccountingId { get; set; }
        public string ServiceRecordId { get; set; }
        public int? PaymentType { get; set; }
        public string PaymentMethodId { get; set; }
    }
}
