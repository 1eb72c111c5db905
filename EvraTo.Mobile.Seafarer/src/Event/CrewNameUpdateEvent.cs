/*
 * Prism event that publishes a SeafarerDetails holding a display name and current status.
 */
using Prism.Events;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class CrewNameUpdateEvent : PubSubEvent<SeafarerDetails>
    {
    }
    public class SeafarerDetails
    {
        public string DisplayName { get; set; }
        public string CurrentStatus { get; set; }

    }
}
