using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The optional ids and dates are nullable, so null means "not set" rather than 0.
    /// </summary>
    public class ExpenseDetail
    {
        public int Id { get; set; }     // corresponds to the EXPENSEDETAILS id on the database, used to identify the specific expense detail, for example if the user wants to remove the expense
        public int ClientId { get; set; } // corresponds to the id on the database, used to map it back with ExpenseClient object

        public int? ExpenseHeaderId { get; set; }     // whether an expense detail is linked to a specific expense header, eg in the list of expenses
        public int? CategoryId { get; set; }   // the category that the user chooses
        public int? ActivityId { get; set; }   // business, work, leisure
        public string Description { get; set; }
        /// <summary>
        /// The amount is a double, while ExchangeRate and CalculatedValue are decimals.
        /// </summary>
        public double Value { get; set; }
        public string Currency { get; set; }
        public string CountryCode { get; set; }
        public string UserNotes { get; set; }
        public string OfficeNotes { get; set; }
        public int? StatusId { get; set; }    // Pending, Approved, Rejected
        public int? RejectionId { get; set; }
        public DateTime? ApprovedOn { get; set; }
        public DateTime? RejectedOn { get; set; }        
        /// <summary>
        /// This count is held separately from ExpenseImages, and nothing here keeps the two in
        /// step.
        /// </summary>
        public int ExpenseImagesItems { get; set; } // the number of images per detail
        public DateTime? CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public ICollection<ExpenseImage> ExpenseImages { get; set; } // list of images uploaded, initially it will be empty
        public string AccountId { get; set; }
        public string AccountDescription { get; set; }
        /// <summary>
        /// This is not nullable, so when it is not set it reads as DateTime.MinValue.
        /// </summary>
        public DateTime ExpenseDate { get; set; }
        public bool IsCancelled { get; set; }

	    public string CompanyAccountingId { get; set; }
        public string CompanyAccountingDescription { get; set; }
        public int? CompanyAccountingType { get; set; }
        public string ChartHeaderId { get; set; }
        /// <summary>
        /// Both values are nullable, so null means no conversion has been recorded.
        /// </summary>
        public decimal? ExchangeRate { get; set; }
        public decimal? CalculatedValue { get; set; }
        public string RejectionDescription { get; set; }
        public int? CorrectionId { get; set; }
        public string CorrectionDescription { get; set; }
        public string UpdatedBy { get; set; }
        public string CreatedBy { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Ids and dates here are not nullable, so a missing value reads as 0 or DateTime.MinValue.
    /// </summary>
    public class Detail
    {
        public int Id { get; set; }     // corresponds to the EXPENSEDETAILS id on the database, used to identify the specific expense detail, for example if the user wants to remove the expense
        public int ExpenseHeaderId { get; set; }     // whether an expense detail is linked to a specific expense header, eg in the list of expenses
        public int CategoryId { get; set; }   // the category that the user chooses
        public string Description { get; set; }
        public string AccountId { get; set; }
        public string AccountDescription { get; set; }
        /// <summary>
        /// Value is an int here, while ExpenseDetail holds the amount as a double.
        /// </summary>
        public int Value { get; set; }
        public string Currency { get; set; }
        public string UserNotes { get; set; }
        public string OfficeNotes { get; set; }
        public int StatusId { get; set; }    // Pending, Approved, Rejected
        public int RejectionId { get; set; }
        public DateTime ExpenseDate { get; set; }        
        public DateTime ApprovedOn { get; set; }
        public DateTime RejectedOn { get; set; }        
        public int ExpenseImagesItems { get; set; } // the number of images per detail
        public bool IsCancelled { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public List<ExpenseImage> ExpenseImages { get; set; } // list of images uploaded, initially it will be empty
    }
}
