/*
 * Prism pub-sub event that publishes a single string to subscribers.
 */
using Prism.Events;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class InputFeedBackEvent : PubSubEvent<string>
    {
    }
}
