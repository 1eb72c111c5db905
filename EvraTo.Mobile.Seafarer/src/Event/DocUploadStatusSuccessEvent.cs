/*
 * Prism pub-sub event with no payload; subscribers receive only the notification.
 */
using Prism.Events;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class DocUploadStatusSuccessEvent : PubSubEvent
    {
    }
}
