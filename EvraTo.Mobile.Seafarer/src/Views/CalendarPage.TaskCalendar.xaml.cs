/*
 * Code-behind for a calendar page that keeps a side-panel calendar and a month-view calendar in
 * step with the view model's DateValue, and builds the view used for each task entry in a timeline
 * list. The tap and click handlers first write the chosen date into DateValue, then call FocusDate
 * on both calendars, and some of them also call FilterTasksChanged on the month view. Because of
 * this order, the calendars read the date only after it is stored. Each tap and click handler does
 * its work inside Device.BeginInvokeOnMainThread. On iOS, day-load events record each day's bottom
 * edge so the recent-items list can be sized to the tallest one, and task entries are built in
 * code from resources looked up by key on the running application.
 */
using System;
using System.Linq;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Helpers;
using Telerik.XamarinForms.Primitives;

namespace EvraTo.Mobile.Seafarer.Views
{
	public partial class CalendarPage : BaseViewMasterDetail
	{
		/// <summary>
		/// Holds the bottom edge of each loaded day element, indexed by the load event's ItemIndex,
		/// in seven slots. A value of -1 marks a slot that has not been reported yet, so the max
		/// search in the load handler skips it.
		/// </summary>
		double[] heightCache;

		public CalendarPage ()
		{
			InitializeComponent ();

			// Every slot starts at -1, so only heights reported by the load handler count as
			// positive values.
			heightCache = new double[7];
			for (var i = 0; i < heightCache.Length; i++)
                heightCache[i] = -1;
		}

        protected override void OnAppearing()
        {
            ((CalendarViewModel)BindingContext).RefreshSidePanel();
            GoToToday();

            base.OnAppearing();
        }

        /// <summary>
        /// Focuses both calendars on the view model's DateValue rather than on the clock. The month
        /// view gets a DateTime rebuilt from year, month and day, which drops the time of day: for
        /// example, 14:30 on a date becomes midnight of that date.
        /// </summary>
        void GoToToday()
        {
            var vm = BindingContext as CalendarViewModel;

            sidePanelCalendar.FocusDate();
            monthViewCalendar.FocusDate(new DateTime(vm.DateValue.Year, vm.DateValue.Month, vm.DateValue.Day));
            monthViewCalendar.FilterTasksChanged();
        }

        void Level_Tapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var box = (BindableObject)sender;
                // Each tappable element carries its task as its binding context, and the cast
                // throws if it holds anything else.
                var task = (CrewListTaskData)box.BindingContext;
                var vm = (CalendarViewModel)BindingContext;

                // A task for today opens TasksPage, and any other task is passed as the parameter
                // to the view model's move-task command.
                if (vm.IsTaskForToday(task))
                    await Navigation.NavigateAsync("TasksPage");
                else
                    vm.ShowMoveTaskCommand.Execute(task);
            });
        }

        void DayOfWeek_Tapped(object sender, EventArgs e)
        {
	        Device.BeginInvokeOnMainThread(() =>
	        {
		        var label = (Label) sender;
		        var vm = BindingContext as CalendarViewModel;
		        // The label's binding context is the date it shows. It becomes the selected date
		        // before both calendars refocus, so they read the new value.
		        vm.DateValue = (DateTime) label.BindingContext;

		        sidePanelCalendar.FocusDate();
		        monthViewCalendar.FocusDate();
	        });
        }

        void MonthViewCalendar_CalendarDayTapped(object sender, CalendarDayTappedEventArgs e)
        {
	        Device.BeginInvokeOnMainThread(() =>
	        {
		        var vm = BindingContext as CalendarViewModel;
		        ((CalendarDay) e.DayCell.BindingContext).AssociatedData = vm.DateValue;
		        // The tapped cell's binding context becomes the selected date. Both calendars then
		        // refocus, and the month view reruns its task filter after the date is stored.
		        vm.DateValue = (DateTime) e.DayCell.BindingContext;
		        sidePanelCalendar.FocusDate();
		        monthViewCalendar.FocusDate();

		        monthViewCalendar.FilterTasksChanged();
	        });
        }

        void Today_Clicked(object sender, EventArgs e)
        {
	        Device.BeginInvokeOnMainThread(() =>
	        {
		        var vm = BindingContext as CalendarViewModel;
		        // DateTime.Now keeps the time of day, unlike GoToToday, which strips it before
		        // focusing the month view.
		        vm.DateValue = DateTime.Now;

		        sidePanelCalendar.FocusDate();
		        monthViewCalendar.FocusDate();

		        monthViewCalendar.FilterTasksChanged();
	        });
        }

		void MonthViewCalendar_CalendarListDayLoaded(object sender, CalendarListDayLoadedEventArgs e)
		{
			// Only iOS sizes the recent-items list from the loaded days, so other platforms leave
			// its height and visibility untouched.
			if (Device.RuntimePlatform == Device.iOS)
			{
				// Bounds.Bottom is Y plus Height, so it is the distance from the parent's top to
				// the day's lower edge.
				heightCache[e.ItemIndex] = e.DayElement.Bounds.Bottom;
				listViewRecentItems.IsVisible = true;

				// The search starts from slot 0 and then takes the first value of the descending
				// sort of positive entries, which is the largest. For example, [-1, 120, 300, -1,
				// -1, -1, -1] gives 300. If no slot is positive, max keeps slot 0's value of -1,
				// which is the Xamarin.Forms default meaning no height request.
				var max = heightCache[0];
				foreach (var val in heightCache.Where(x => x > 0).OrderByDescending(x => x))
				{
					max = val;
					break;
				}

				listViewRecentItems.HeightRequest = max;
			}
		}

        private sealed partial class TaskItemTemplate
        {
            /// <summary>
            /// Builds one task entry whose content comes from bindings on the item, so the same
            /// construction serves every task in the list.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new NonSelectableListView();

                var itemGrid = new Grid { AutomationId = "TaskListItem" };
                // Setting the columns to 0.1 star against 1 star gives the timeline column about
                // 1/11 of the width, and the card the rest.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.1, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The dot sits in the Auto middle row, and the two Star rows split the remaining
                // height, so the connector lines above and below stretch toward the entry's top
                // and bottom edges.
                var timeline = new Grid { RowSpacing = 1, VerticalOptions = LayoutOptions.Fill };
                Grid.SetColumn(timeline, 0);
                timeline.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                timeline.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                timeline.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var lineTop = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 3,
                    Color = FindResource<Color>("lightGrey")
                };
                // Visibility comes from IsFirstItem passed through the booleanInversionConv
                // resource. If that resource is missing, FindResource returns null and the binding
                // applies no converter.
                lineTop.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstItem", converter: FindResource<IValueConverter>("booleanInversionConv")));
                timeline.Children.Add(lineTop);

                var dot = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    Style = FindResource<Style>("solidFontAwesomeStyle"),
                    Text = "\uF111",
                    TextColor = Color.Black
                };
                Grid.SetRow(dot, 1);
                timeline.Children.Add(dot);

                var lineBottom = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 3,
                    Color = FindResource<Color>("lightGrey")
                };
                lineBottom.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLastItem", converter: FindResource<IValueConverter>("booleanInversionConv")));
                Grid.SetRow(lineBottom, 2);
                timeline.Children.Add(lineBottom);

                itemGrid.Children.Add(timeline);

                // This arrow has no binding, so it is always shown. Its negative right margin lets
                // it extend 8 units past column 0 into the card's column.
                var arrow = new Label
                {
                    Margin = new Thickness(0, 0, -8, 0),
                    FontSize = 22,
                    HorizontalOptions = LayoutOptions.End,
                    Style = FindResource<Style>("solidFontAwesomeStyle"),
                    Text = "\uF0D9",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(arrow, 0);
                itemGrid.Children.Add(arrow);

                var travelArrow = new Label
                {
                    Margin = new Thickness(0, 0, -8, 0),
                    FontSize = 22,
                    HorizontalOptions = LayoutOptions.End,
                    Style = FindResource<Style>("solidFontAwesomeStyle"),
                    Text = "\uF0D9",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                // This arrow uses the same glyph and placement as the one above, but is shown only
                // for travel tasks.
                travelArrow.SetBinding(VisualElement.IsVisibleProperty, "IsTravelTask");
                Grid.SetColumn(travelArrow, 0);
                itemGrid.Children.Add(travelArrow);

                var card = new Grid
                {
                    Margin = new Thickness(0, 10, 1, 10),
                    BackgroundColor = FindResource<Color>("teal")
                };
                // The Auto row holds the date header, and the Star row gives the details the
                // remaining height.
                Grid.SetColumn(card, 1);
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var travelBar = new BoxView
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 10,
                    Color = FindResource<Color>("TankerRed")
                };
                travelBar.SetBinding(VisualElement.IsVisibleProperty, "IsTravelTask");
                // Spanning both rows makes the travel bar run along the card's full height at its
                // start edge.
                Grid.SetRowSpan(travelBar, 2);
                card.Children.Add(travelBar);

                var date = new Label
                {
                    Margin = new Thickness(16, 8, 0, 8),
                    AutomationId = "TaskListItemDate",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FindResource<Style>("logInSubHeaderStyle")
                };
                date.SetBinding(Label.TextProperty, "Date");
                Grid.SetRow(date, 0);
                card.Children.Add(date);

                // The badge shares row 0 with the date label. EndAndExpand pushes it to the far
                // side while the date stays at the start.
                var travelBadge = new Grid
                {
                    Padding = new Thickness(0, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                travelBadge.SetBinding(VisualElement.IsVisibleProperty, "IsTravelTask");
                Grid.SetRow(travelBadge, 0);

                var travelIcon = new Label
                {
                    AutomationId = "TravelIcon",
                    Style = FindResource<Style>("notificationFontAwesome"),
                    Text = "\uF111",
                    TextColor = FindResource<Color>("MarineBlack")
                };
                travelBadge.Children.Add(travelIcon);

                // This text shares the badge grid's single cell with the icon, and is added after
                // it, so it is drawn over the icon and centred on it.
                var travelText = new Label
                {
                    Margin = new Thickness(1, 2, 0, 0),
                    AutomationId = "TravelText",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "!",
                    TextColor = FindResource<Color>("MarineBlack"),
                    VerticalOptions = LayoutOptions.Center
                };
                travelBadge.Children.Add(travelText);

                card.Children.Add(travelBadge);

                var details = new StackLayout
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = FindResource<Color>("lightGrey")
                };
                // The details block fills the Star row below the date.
                Grid.SetRow(details, 1);

                var title = new Label
                {
                    AutomationId = "TaskListItemTitle",
                    Style = FindResource<Style>("QuestionHeaderStyle"),
                    TextColor = FindResource<Color>("MarineBlack")
                };
                title.SetBinding(Label.TextProperty, "Title");
                details.Children.Add(title);

                var timeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                // The time row and the address row are each hidden by their own item flag.
                // IsAdresssVisibile is the exact property name the bound item must expose.
                timeRow.SetBinding(VisualElement.IsVisibleProperty, "IsTimeVisible");

                var timeIcon = new Label
                {
                    AutomationId = "TaskListItemTimeIcon",
                    FontSize = 20,
                    Style = FindResource<Style>("regularFontAwesomeStyle"),
                    Text = "\uF017",
                    TextColor = FindResource<Color>("teal")
                };
                timeRow.Children.Add(timeIcon);

                var time = new Label
                {
                    AutomationId = "TaskListItemTime",
                    Style = FindResource<Style>("labelHeaderDarkGreenSize16")
                };
                time.SetBinding(Label.TextProperty, "Time");
                timeRow.Children.Add(time);

                details.Children.Add(timeRow);

                var addressRow = new StackLayout
                {
                    Margin = new Thickness(2, 0, 0, 0),
                    Orientation = StackOrientation.Horizontal
                };
                addressRow.SetBinding(VisualElement.IsVisibleProperty, "IsAdresssVisibile");

                var locationIcon = new Label
                {
                    AutomationId = "TaskListItemLocationIcon",
                    FontSize = 20,
                    Style = FindResource<Style>("solidFontAwesomeStyle"),
                    Text = "\uF3C5",
                    TextColor = FindResource<Color>("teal")
                };
                addressRow.Children.Add(locationIcon);

                var address = new Label
                {
                    AutomationId = "TaskListItemAddress",
                    Style = FindResource<Style>("labelHeaderDarkGreenSize16")
                };
                address.SetBinding(Label.TextProperty, "Address");
                addressRow.Children.Add(address);

                details.Children.Add(addressRow);

                card.Children.Add(details);

                itemGrid.Children.Add(card);

                // The finished grid becomes the container's View, and the container is returned as
                // the template content.
                cell.View = itemGrid;
                return cell;
            }

            /// <summary>
            /// Reads an application-level resource by key. It returns default(T) when there is no
            /// current Application or the key is absent: null for styles and converters, and the
            /// default Color struct for colours. A resource of a different type makes the cast
            /// throw InvalidCastException.
            /// </summary>
            static T FindResource<T>(string key)
            {
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                    return (T)value;

                return default(T);
            }
        }
    }
}
