/*
 * One expense line in an expense submission: category, activity, amount and currency, account and
 * company accounting data, and the image requests attached to the line.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AddExpenseDetailRequest
    {
        public int? ExpenseHeaderId { get; set; }
        public int? CategoryId { get; set; }
        public int? ActivityId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A non-nullable double, so a line whose value is never set sends 0.
        /// </summary>
        public double Value { get; set; }
        public string Currency { get; set; }
        public string AccountId { get; set; }
        public string AccountDescription { get; set; }
        public string UserNotes { get; set; }
        public int? StatusId { get; set; }
        public System.DateTime? ExpenseDate { get; set; }
        public List<AddExpenseImageRequest> ExpenseImages { get; set; }
        public string CompanyAccountingId { get; set; }
        public string CompanyAccountingDescription { get; set; }
        public int CompanyAccountingType { get; set; }
        public string ChartHeaderId { get; set; }
        /// <summary>
        /// Starts false, so a new line goes out as not cancelled unless it is set.
        /// </summary>
        public bool IsCancelled { get; set; } = false;
    }
}
