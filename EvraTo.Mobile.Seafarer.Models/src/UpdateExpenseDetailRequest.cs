/*
 * Request body that rewrites one expense line. The line is found by Id and linked to its claim by
 * ExpenseHeaderId. Nullable fields may stay unset, while non-nullable numbers such as Id, Value
 * and CompanyAccountingType go out as 0 when nobody sets them.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateExpenseDetailRequest
    {
        public int Id { get; set; }
        public int? CategoryId { get; set; }
        public string Description { get; set; }
        public double Value { get; set; }
        public string Currency { get; set; }
        public string CountryCode { get; set; }
        public string AccountId { get; set; }
        public string AccountDescription { get; set; }
        public DateTime? ExpenseDate { get; set; }
        public string UserNotes { get; set; }
        public int? StatusId { get; set; }
        public int ExpenseHeaderId { get; set; }
        public int? ActivityId { get; set; }
        public string CompanyAccountingId { get; set; }
        public string CompanyAccountingDescription { get; set; }
        public int CompanyAccountingType { get; set; }
        public string ChartHeaderId { get; set; }
        /// <summary>
        /// Starts false, so a request cancels the line only when this is set explicitly.
        /// </summary>
        public bool IsCancelled { get; set; } = false;
    }
}
