using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Body of an availability update: the first available date and the preferred contract length.
    /// </summary>
    public class AvailabilityInput
    {
        public DateTime fromDate { get; set; }

        public int contractLength { get; set; }

        public string contractLengthUnit { get; set; }
    }
}
