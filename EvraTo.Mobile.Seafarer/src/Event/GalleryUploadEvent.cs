/*
 * Prism event carrying a list of MediaModel items, like CameraCaptureEvent.
 */
using Prism.Events;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class GalleryUploadEvent : PubSubEvent<List<MediaModel>>
    {
    }
}
