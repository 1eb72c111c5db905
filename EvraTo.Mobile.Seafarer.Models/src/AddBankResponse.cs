/*
 * Reply envelope from the add-bank call, plus the AddBank record it returns. The reply has a
 * Success flag and a Count, a single AddBank in Results and one Error entry. The Error type comes
 * from AirportUpdateResponse.cs.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Results holds one record, not a list.
    /// </summary>
    public class AddBankResponse
    {
        public int Count { get; set; }
        public bool Success { get; set; }
        public AddBank Results { get; set; }
        public Error Error { get; set; }
    }

    /// <summary>
    /// Almost every value type here is nullable, so keys the server omits or sends as null read as
    /// null instead of failing the read.
    /// </summary>
    public class AddBank
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string CrewId { get; set; }
        public string AlloteeName { get; set; }
        /// <summary>
        /// Codes come back with their display text alongside, in AccountTypeDescription,
        /// BankCodeType1Description, BankCodeType2Description and CountryDescription; the request
        /// type carries only the codes.
        /// </summary>
        public int? AccountType { get; set; }
        public string AccountTypeDescription { get; set; }
        public string CrewNOKId { get; set; }
        public string AccountNo { get; set; }
        public int? BankCodeType1 { get; set; }
        public string BankCodeType1Description { get; set; }
        public string BankCodeType1Value { get; set; }
        public int? BankCodeType2 { get; set; }
        public string BankCodeType2Description { get; set; }
        public string BankCodeType2Value { get; set; }
        public string BankSortCode { get; set; }
        public string AccountCurrency { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsSalaryAccount { get; set; }
        public string CountryId { get; set; }
        public string CountryDescription { get; set; }
        public string BankId { get; set; }
        public string BankName { get; set; }
        public string BankBranch { get; set; }
        public string BankAddressLine1 { get; set; }
        public string BankAddressLine2 { get; set; }
        public string BankAddressLine3 { get; set; }
        public string BankAddressLine4 { get; set; }
        public string BankTown { get; set; }
        public string BankState { get; set; }
        public string BankPostCode { get; set; }
        public string CorrespondentInstructions { get; set; }
        public string ForwardInstructions { get; set; }
        public string Currency { get; set; }
        public decimal? Amount { get; set; }
        public int? DeductionPriority { get; set; }
        public bool? FixedAllotment { get; set; }
        public bool? IsMaster { get; set; }
        /// <summary>
        /// Nullable here, while AddBankRequest sends UpdatedOn as a non-nullable DateTime.
        /// </summary>
        public DateTime? UpdatedOn { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Non-nullable, unlike Amount: a missing key gives 0, and a JSON null makes
        /// Newtonsoft.Json throw during the read.
        /// </summary>
        public decimal LocalAmount { get; set; }
        public bool? IsLocal { get; set; }
        public int? ExchangeRate { get; set; }
        public bool? AvailableForAllotment { get; set; }
        public int? CrewBeneficiary { get; set; }
        public bool? IsLocked { get; set; }
        public string ApprovalStatus { get; set; }
        public bool? ShowAllotments { get; set; }
    }
}
