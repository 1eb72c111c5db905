using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A CMS content item opened in the content details page.
    /// </summary>
    public class CrwContentManagementData
    {
        public string Id { get; set; }

        public string CmsId { get; set; }

        public string Token { get; set; }

        public string CdnHash { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public CmsSummary Summary { get; set; }
    }
}
