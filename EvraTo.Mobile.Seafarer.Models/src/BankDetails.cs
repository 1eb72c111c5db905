/*
 * Holds one bank account's fields as plain settable properties with no logic. The nullable ones
 * (Amount, DeductionPriority and three flags) can be left unset, which the non-nullable ones
 * cannot.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A bank account of the crew member, used for salary, allotments and expense payments.
    /// </summary>
    public class BankDetails
    {
        public string Id { get; set; }

        public string AccountNo { get; set; }

        public string AlloteeName { get; set; }

        public string BankName { get; set; }

        public string BankBranch { get; set; }

        public string BankAddressLine1 { get; set; }

        public string BankAddressLine2 { get; set; }

        public string BankAddressLine3 { get; set; }

        public string BankTown { get; set; }

        public string BankPostCode { get; set; }

        public string CountryId { get; set; }

        public string CountryDescription { get; set; }

        /// <summary>
        /// Two generic bank-code slots: each pair gives the kind of code in its Description and the
        /// code itself in its Value.
        /// </summary>
        public string BankCodeType1Description { get; set; }

        public string BankCodeType1Value { get; set; }

        public string BankCodeType2Description { get; set; }

        public string BankCodeType2Value { get; set; }

        public string AccountCurrency { get; set; }

        public string Currency { get; set; }

        public decimal? Amount { get; set; }

        public int? DeductionPriority { get; set; }

        public bool? FixedAllotment { get; set; }

        public bool? AvailableForAllotment { get; set; }

        /// <summary>
        /// Nullable, unlike IsExpenseAccount, so null here is distinct from false.
        /// </summary>
        public bool? IsSalaryAccount { get; set; }

        public bool IsExpenseAccount { get; set; }

        public string CrewNOKId { get; set; }

        public string ApprovalStatus { get; set; }

        public bool ShowAllotments { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Holds an IBANValidateResponse; nothing in this class fills it.
        /// </summary>
        public IBANValidateResponse IbanResponse { get; set; }
    }
}
