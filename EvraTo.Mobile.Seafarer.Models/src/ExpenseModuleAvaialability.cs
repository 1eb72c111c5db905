/*
 * Carries show flags for the expense manager, safety moment and VLoyalty modules, the VLoyalty
 * config and display name, and MenuItems as LookupDto entries.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class ExpenseModuleAvaialability
    {
        public bool ShowExpenseManager { get; set; }

        public bool ShowSafetyMoment { get; set; }

        public bool ShowVLoyalty { get; set; }

        public VLoyaltyConfigDto VLoyaltyConfig { get; set; }

        public string VLoyaltyDisplayName { get; set; }

        public List<LookupDto> MenuItems { get; set; }
    }
}
