/*
 * Request body carrying a social security code and its origin.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateSocialSecurityCode
    {
        public string SocialSecurityCode { get; set; }
        public string SocialSecurityOrigin { get; set; }
    }
}
