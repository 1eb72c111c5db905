namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Reference to CMS guidance content (help for a page, document guidance, terms).
    /// </summary>
    public class CmsGuidance
    {
        public string CmsId { get; set; }

        public string Token { get; set; }

        public string CdnHash { get; set; }
    }
}
