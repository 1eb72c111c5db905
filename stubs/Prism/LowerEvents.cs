// Stand-in for Prism's event aggregator contract (Prism.Events), as far as 005 Services needs it.
namespace Prism.Events
{
    /// <summary>
    /// Base of every event the aggregator hands out.
    /// </summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// Hands out one shared instance of each event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
