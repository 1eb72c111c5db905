/*
 * A crew member's reply to travel: awaiting 0, accepted 10, rejected 20.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum TravelResponseStatus
    {
        AwaitingResponse = 0,
        Accepted = 10,
        Rejected = 20
    }
}
