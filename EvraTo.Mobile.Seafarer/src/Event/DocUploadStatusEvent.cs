/*
 * Prism pub-sub event carrying a DocUploadStatus value to its subscribers.
 */
using Prism.Events;
using EvraTo.Mobile.Seafarer.ViewModels;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class DocUploadStatusEvent : PubSubEvent<DocUploadStatus>
    {
    }
}
