/*
 * Request to reject an event invitation, carrying the chosen reject reason id and the response
 * text.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventUserRejectRequest
    {
        public string CrewId { get; set; }
        public string EventRequestId { get; set; }
        public string RejectReasonId { get; set; }
        public string RejectResponse { get; set; }
    }
}
