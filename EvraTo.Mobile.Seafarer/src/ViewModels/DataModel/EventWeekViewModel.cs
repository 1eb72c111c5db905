/*
 * Groups one week's events, sorted by start time, into a scroll group headed by a week name, with
 * the earliest event as the group's representative item.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public class EventWeekViewModel : List<EventViewModel>, IGroupScrollItem, IConfigurableScrollItem
    {
        public string Name { get; private set; }
        public DateTime Start { get; set; }
        public ScrollToConfiguration Config { get; set; }
        public IScrollItem GroupValue { get; set; }
        public int GroupIndex { get; set; }
        public EventWeekViewModel(DateTime StartDate, List<EventViewModel> eventViewModels) : base(eventViewModels.OrderBy(x => x.StartDate).ToList())
        {
            this.Start = StartDate;
            // Uses exact DateTime equality, so Start must match the helper's result to the tick to
            // be named This Week.
            if (this.Start == CommonExtension.GetStartOftheWeek(DateTime.Now))
            {
                Name = "This Week";
            }
            else
            {
                // Otherwise the name spans seven days, from Start through Start plus six.
                Name = $"{this.Start:dd MMM} - {this.Start.AddDays(6):dd MMM}";
            }
            GroupValue = eventViewModels.OrderBy(x => x.StartDate).ToList().FirstOrDefault();
            GroupValue.ItemIndex = 0;
            Config = new ScrollToConfiguration();
        }
    }
}
