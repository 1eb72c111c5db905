/*
 * Request body for adding a bank account record. It has no JSON attributes, so the keys match the
 * property names. It carries account and bank address details, amounts, priority and exchange
 * rate, and an optional attachment sent inline.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AddBankRequest
    {
        public string AlloteeName { get; set; }
        public int AccountType { get; set; }
        public string CrewNOKId { get; set; }
        public string AccountNo { get; set; }
        /// <summary>
        /// Each bank code slot pairs a numeric type code with its text in the matching ...Value
        /// property.
        /// </summary>
        public int BankCodeType1 { get; set; }
        public string BankCodeType1Value { get; set; }
        public int BankCodeType2 { get; set; }
        public string BankCodeType2Value { get; set; }
        public string BankSortCode { get; set; }
        public string AccountCurrency { get; set; }
        public bool IsSalaryAccount { get; set; }
        public string CountryId { get; set; }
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
        public string Currency { get; set; }
        /// <summary>
        /// Nullable, so an omitted amount is sent as null rather than 0; ExchangeRate below is
        /// non-nullable and defaults to 0.
        /// </summary>
        public decimal? Amount { get; set; }
        public int DeductionPriority { get; set; }
        public bool FixedAllotment { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }
        public string Notes { get; set; }
        public decimal? LocalAmount { get; set; }
        public bool IsLocal { get; set; }
        public decimal ExchangeRate { get; set; }
        public bool AvailableForAllotment { get; set; }
        public int CrewBeneficiary { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// File content as a Base64 string, with its name, size and type in the next three
        /// properties; FileSize is an int, so it cannot state sizes above int.MaxValue bytes.
        /// </summary>
        public string Base64Attachment { get; set; }
        public string FileName { get; set; }
        public int FileSize { get; set; }
        public string FileType { get; set; }
    }
}
