/*
 * Request to accept an event invitation, naming the crew member, the event request and the
 * session.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventUserAcceptRequest
    {
        public string CrewId { get; set; }
        public string EventRequestId { get; set; }
        public string SessionId { get; set; }
    }
}
