/*
 * Scrolls a list view whenever a scroll-request object is assigned to its ScrollToItem property.
 * The assignment runs a static change handler, which picks the grouped or ungrouped ScrollTo call
 * according to the request's interface. Position and animation come from the request's
 * configuration, and a default one is created when it is missing.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.CustomControls;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class ScheduleCollectionView : ListView
    {
        public static BindableProperty ScrollToItemProperty = BindableProperty.Create("ScrollToItem",
       typeof(IConfigurableScrollItem), typeof(ScheduleCollectionView), null, BindingMode.Default, null, OnScrollToItemWithConfigPropertyChanged);


        public IConfigurableScrollItem ScrollToItem
        {
            get { return (IConfigurableScrollItem)GetValue(ScrollToItemProperty); }
            set { SetValue(ScrollToItemProperty, value); }
        }

        /// <summary>
        /// Returns without scrolling when the value is null, when running on iOS, or when the value
        /// implements neither interface, and it drops any exception thrown while scrolling.
        /// </summary>
        private static void OnScrollToItemWithConfigPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                if (newValue == null) return;

                if (DeviceInfo.Platform == DevicePlatform.iOS) return;

                var thisControl = bindable as ScheduleCollectionView;

                if (thisControl != null)
                {
                    // The grouped interface is tested first, so a value implementing both
                    // interfaces takes the grouped call.
                    var newScrollItem = newValue as IGroupScrollItem;
                    if (newScrollItem != null)
                    {
                        // The default configuration is written back onto the request, so a request
                        // with null Config scrolls animated to Start and keeps that configuration
                        // afterwards.
                        if (newScrollItem.Config == null) newScrollItem.Config = new ScrollToConfiguration();
                        thisControl.ScrollTo(newScrollItem.GroupValue, newScrollItem, newScrollItem.Config.ScrollToPosition, newScrollItem.Config.Animated);
                    }
                    else
                    {
                        var scrollItem = newValue as IScrollItem;
                        if (scrollItem != null)
                        {
                            if (scrollItem.Config == null) scrollItem.Config = new ScrollToConfiguration();
                            thisControl.ScrollTo(scrollItem, null, scrollItem.Config.ScrollToPosition, scrollItem.Config.Animated);
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }
    }

    public class ScrollToConfiguration
    {
        /// <summary>
        /// These are the defaults for requests that arrive without a configuration.
        /// </summary>
        public Boolean Animated { get; set; } = true;
        public ScrollToPosition ScrollToPosition { get; set; } = ScrollToPosition.Start;

    }
}
