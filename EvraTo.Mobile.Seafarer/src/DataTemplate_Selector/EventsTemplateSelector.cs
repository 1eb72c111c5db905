/*
 * Chooses an event row template from EventViewModel.Category. The service, flight and
 * online-meeting categories each have their own template. DefaultEventTemplate covers unlisted
 * categories, null items and objects of other types.
 */
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.DataTemplate_Selector
{
    class EventsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FlightTemplate { get; set; }

        public DataTemplate OnlineMeetingTemplate { get; set; }

        public DataTemplate PhysicalMeetingTemplate { get; set; }

        public DataTemplate ServiceEventTemplate { get; set; }

        public DataTemplate DefaultEventTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The as cast gives null for any item that is not an EventViewModel, and such items
            // fall through to DefaultEventTemplate below.
            var eventItem = item as EventViewModel;
            if (eventItem != null)
            {
                switch (eventItem.Category)
                {
                    case EventCategory.Service:
                        return ServiceEventTemplate;
                    case EventCategory.Flight:
                        return FlightTemplate;
                    case EventCategory.OnlineMeeting:
                        return OnlineMeetingTemplate;
                    case EventCategory.PhysicalMeeting:
                    // Task events reuse the physical meeting template, because this selector has
                    // no separate template for tasks.
                    case EventCategory.Task:
                        return PhysicalMeetingTemplate;
                    default:
                        return DefaultEventTemplate;
                }
            }
            return DefaultEventTemplate;
        }
    }
}
