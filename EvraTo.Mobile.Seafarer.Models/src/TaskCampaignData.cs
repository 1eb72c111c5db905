/*
 * Plain carrier for a campaign linked to a task. It has no JSON or SQLite attributes, so
 * serializers match its properties by name, and both dates may be null.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class TaskCampaignData
    {
        public string CampaignId { get; set; }
        public string CampaignName { get; set; }
        public string CampaignSummaryDescription { get; set; }
        public Uri CampaignSummaryImage { get; set; }
        public DateTime? CampaignStartDate { get; set; }
        public DateTime? CampaignEndDate { get; set; }
        public string CampaignToken { get; set; }
        public string CDNHash { get; set; }
    }
}
