using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    // Class to contain the results of authorisation
    public class VLoyaltyUrlResponse
    {
        public string SessionUri { get; set; }
    }

    // Class to contain the results of authorisation
    public class VLoyaltyAccessResponse
    {
        /// <summary>
        /// Status codes are nullable ints, so a field missing from the JSON stays null rather than
        /// 0.
        /// </summary>
        public int? UserRegisteredStatus { get; set; }

        public int? ClientDisplayStatus { get; set; }

        public bool ShowVLoyaltyPanel { get; set; }

        public string VLoyaltyName { get; set; }

        public VLoyaltyConfigDto VLoyaltyConfig { get; set; }

        /// <summary>
        /// Whether the crew member may use V-Loyalty, and the message shown when not set up.
        /// </summary>
        public bool isVLoyaltyAccess { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Display settings for the loyalty menu: its names and icon addresses.
    /// </summary>
    public class VLoyaltyConfigDto
    {
        public string LoyaltyName { get; set; }

        public string LoyaltyMenuName { get; set; }

        public Uri IconUri { get; set; }

        public Uri SelectedIconUri { get; set; }

        public Uri MenuIconUri { get; set; }
    }
}
