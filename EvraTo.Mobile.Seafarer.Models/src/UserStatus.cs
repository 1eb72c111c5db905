/*
 * A user's client application details and whether current consent and terms are accepted.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UserStatus
    {
        public string ClientApplicationName { get; set; }

        public string ClientEmail { get; set; }

        public bool HasCurrentUserConsent { get; set; }

        public bool HasCurrentTermsAndConditions { get; set; }
    }
}
