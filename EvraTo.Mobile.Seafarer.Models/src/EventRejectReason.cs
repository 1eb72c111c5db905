/*
 * One selectable reason for rejecting an event, given by id and description.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventRejectReason
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
