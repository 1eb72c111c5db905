namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// Provides the different booking status for events
    /// </summary>
    public enum EventBookingStatusEnum
    {
        /// <summary>
        /// Implicit values run from 0 to 3 in this order, so Proposed is the default.
        /// </summary>
        Proposed,
        Accepted,
        Rejected,
        Booked
    }
}
