/*
 * Carries the editable fields of an existing companion card, keyed by CcxId: forename, surname,
 * mobile phone and its country, email and customer id.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class CompanionCardUpdateRequest
    {
        public string CcxId { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string MobilePhoneCountry { get; set; }
        public string CompanionCustomerId { get; set; }

    }
}
