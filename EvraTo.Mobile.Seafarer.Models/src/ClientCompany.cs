using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Branding of the crew member's client company (colours, logo and background), kept locally so
    /// the login page can show it before the next sign-in.
    /// </summary>
    [Table("clientcompany")]
    public class ClientCompany
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string ClientName { get; set; }

        public string CMSBrandingId { get; set; }

        public string CMSBrandingToken { get; set; }

        public string CMSCdnHash { get; set; }

        public string ClientPrimaryColor { get; set; }

        public string ClientSecondaryColor { get; set; }

        public string ClientBackgroundColor { get; set; }

        public string ClientBackgroundImageLink { get; set; }

        public string ClientLogoImageLink { get; set; }

        public string ClientLogoWidth { get; set; }

        public string ClientLogoHeight { get; set; }
    }
}
