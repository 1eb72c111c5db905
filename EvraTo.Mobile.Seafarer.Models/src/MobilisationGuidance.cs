using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// CMS guidance for joining an assignment; CmsId, Token and CdnHash fetch its content.
    /// </summary>
    public class MobilisationGuidance
    {
        public string Id { get; set; }

        public string CmsId { get; set; }

        public string Token { get; set; }

        public string CdnHash { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public Summary Summary { get; set; }
    }
}
