/*
 * Prism pub/sub event signalling an expired session, with a string payload.
 */
using Prism.Events;

namespace EvraTo.Mobile.Seafarer.Messages
{
    public class SessionExpiredMsg : PubSubEvent<string>
    {
    }
}
