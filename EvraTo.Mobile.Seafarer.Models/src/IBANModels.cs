/*
 * Carries IBAN validation data: a request naming the IBAN and the source record it came from,
 * per-rule validation results, errors, and SEPA schema outcomes. It also holds a request that
 * links a stored IBAN request history entry back to its source record.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Adds a JSONResponse string to IBANValidateResponse.
    /// </summary>
    public class IBANValidateResponseExtended : IBANValidateResponse
    {
        public string JSONResponse { get; set; }
    }

    public class IBANValidations
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public string KeyName { get; set; }

        public bool IsValidationSuccess { get; set; }
    }

    public class IBANErrors
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }

    public class IBANSEPASchemas
    {
        public string SEPASchemaName { get; set; }

        public bool SEPASchemaPassed { get; set; }
    }


    public class IBANNoValidateRequest
    {
        public string RequestSource { get; set; }

        public string RequestSourceTable { get; set; }

        public string IBANNo { get; set; }

        public string RequestSourceMatchedId { get; set; }
    }


    public class IbanSourceTableUpdateRequest
    {
        public string IbanRequestHistoryId { get; set; }

        public string RequestSourceMatchedId { get; set; }
    }
}
