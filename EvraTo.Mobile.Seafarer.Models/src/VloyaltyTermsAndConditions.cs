/*
 * Record of a crew member accepting the V-Loyalty terms: acceptance date and version, company and
 * active flag. Device and application details sit in MetaData, which is null unless set.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class VloyaltyTermsAndConditions
    {
        public string CrewId { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue.
        /// </summary>
        public DateTime TermsAcceptedDate { get; set; }
        public string TermsAcceptedVersion { get; set; }
        public string Company { get; set; }
        public bool IsActive { get; set; }
        public MetaData MetaData { get; set; }
    }

    /// <summary>
    /// Details of the client that registered the acceptance: application, device, OS, user agent
    /// and IP address.
    /// </summary>
    public class MetaData
    {
        public string CrewId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string IpAddress { get; set; }
        public string UserAgent { get; set; }
        public string DeviceInfo { get; set; }
        public string DeviceOS { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime RegistrationDateTimeUTC { get; set; }
    }
}
