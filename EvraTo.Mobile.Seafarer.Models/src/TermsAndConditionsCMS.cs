/*
 * Plain holder for a terms-and-conditions entry: version, optional last-updated date, company,
 * identifiers, and the CdnHash and Token strings, matched by name.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class TermsAndConditionsCMS
    {
        public string Version { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string Company { get; set; }
        public string Id { get; set; }
        public string CmsId { get; set; }
        public string CdnHash { get; set; }
        public string Token { get; set; }
    }
}
