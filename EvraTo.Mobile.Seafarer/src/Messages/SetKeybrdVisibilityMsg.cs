/*
 * Prism pub/sub event carrying a dictionary of string keys to bool values.
 */
using Prism.Events;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Messages
{
    public class SetKeybrdVisibilityMsg : PubSubEvent<Dictionary<string,bool>>
    {
       
    }
}
