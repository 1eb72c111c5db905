/*
 * Parts of a trip: Flight 10, Hotel 20, Transfers 30; no member is 0.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum TravelSegmentType
    {
        Flight = 10,
        Hotel = 20,
        Transfers = 30
    }
}
