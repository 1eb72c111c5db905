/*
 * Carries the outcome of one IBAN check: a status and request history id as text, the bank's name
 * and location fields, and three lists of validations, errors and SEPA schemes.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Result of an IBAN check, with the bank details found for it.
    /// </summary>
    public class IBANValidateResponse
    {
        public string IBANValidationStatus { get; set; }

        public string IBANRequestHistoryId { get; set; }

        public string BankName { get; set; }

        public string Branch { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// None of the three lists is initialised here, so each stays null until it is assigned.
        /// </summary>
        public List<IBANValidations> Validations { get; set; }

        public List<IBANErrors> Errors { get; set; }

        public List<IBANSEPASchemas> SEPASchemas { get; set; }
    }
}
