// Stand-in for Prism's PubSubEvent (Prism is not served by the package registry).
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>Base of the events the aggregator hands out, one instance per event type.</summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// An event with a payload. Subscribers are kept until they unsubscribe and are called on the
    /// publishing thread, in the order they subscribed.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
                _subscribers.Add(action);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscribers)
                _subscribers.Remove(subscriber);
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers)
                subscribers = _subscribers.ToArray();
            foreach (var subscriber in subscribers)
                subscriber(payload);
        }
    }

    /// <summary>An event without a payload.</summary>
    public class PubSubEvent : EventBase
    {
    }
}
