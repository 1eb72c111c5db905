using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Availability part of the seafarer bio.
    /// </summary>
    public class CrewAvailabilityNotification
    {
        public DateTime? FromDate { get; set; }

        public int ContractLength { get; set; }

        public string ContractUnitType { get; set; }
    }
}
