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

        /// <summary>
        /// The availability part of the seafarer bio as an availability response; null for null.
        /// </summary>
        public static AvailabilityResponse ToAvailabilityResponse(CrewAvailabilityNotification notification)
        {
            if (notification == null)
            {
                return null;
            }

            return new AvailabilityResponse
            {
                FromDate = notification.FromDate,
                ContractLength = notification.ContractLength,
                ContractUnitType = notification.ContractUnitType
            };
        }
    }
}
