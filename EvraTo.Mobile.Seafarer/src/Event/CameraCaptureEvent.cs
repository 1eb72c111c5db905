/*
 * Prism pub-sub event whose payload is a list of MediaModel items.
 */
using Prism.Events;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class CameraCaptureEvent : PubSubEvent<List<MediaModel>>
    {
    }
}
