using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The crew member's availability: the first available date and the preferred contract length.
    /// </summary>
    public class AvailabilityResponse
    {
        public DateTime? FromDate { get; set; }

        public int ContractLength { get; set; }

        public string ContractUnitType { get; set; }
    }
}
