/*
 * Prism pub-sub event that delivers one string payload to subscribers.
 */
using Prism.Events;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class DocGuidlinesEvent : PubSubEvent<string>
    {
    }
}
