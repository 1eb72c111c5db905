/*
 * Adds the event request id and crew id to the base read receipt request.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventReadReceiptRequest : ReadReceiptRequest
    {
        public string EventRequestId { get; set; }
        public string CrewId { get; set; }
    }
}
