/*
 * Prism event passing an INavigationService instance from publisher to subscribers.
 */
using Prism.Events;
using Prism.Navigation;

namespace EvraTo.Mobile.Seafarer.Event
{
    public class NavigationBarEvent : PubSubEvent<INavigationService>
    {
    }
}
