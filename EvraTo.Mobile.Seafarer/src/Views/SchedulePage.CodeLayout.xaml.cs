/*
 * Builds the schedule page's whole UI in code. Styles, converters and event templates go into the
 * page resources first. Then a two-row grid is laid out: a grouped event list bound to
 * "Appointments", a hidden agenda-mode calendar, and a bottom navigation bar. A busy indicator and
 * a guidance pop-up span both rows and are added last, so they draw on top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.Services.DataServices;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Data.Entities;
using Prism.Mvvm;
using Prism.Services;
using EvraTo.Mobile.Seafarer.ViewModels.DataViewModels;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.DataAccess;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Services.Agents;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.DataTemplate_Selector;
using EvraTo.Mobile.Seafarer.Extension;
using EvraTo.Mobile.Seafarer.StyleSelector;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : BaseViewMasterDetail
    {
        public SchedulePage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            AutomationId = "CalendarPage";

            // Page resources
            var agendaItemStyleSelector = new CustomAgendaViewItemStyleSelector
            {
                CurrentMonthStyle = new AgendaTextItemStyle
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindStaticResource("VeryDarkGreen")
                },
                CurrentMonthWeeksStyle = new AgendaTextItemStyle
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = (Color)FindStaticResource("DarkGreen")
                },
                TodayStyle = new AgendaTextItemStyle
                {
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindStaticResource("DarkGreen")
                },
                AllDayAppointmentStyle = new AgendaAppointmentItemStyle
                {
                    DaysDurationFontSize = 13,
                    TimeDurationFontSize = 12,
                    TitleFontSize = 14
                }
            };
            Resources.Add("CustomAgendaViewItemStyleSelector", agendaItemStyleSelector);
            Resources.Add("stringconverter", new DateToStringConverter());
            Resources.Add("nulltoboolconverter", new NullValueToBoolConverter());

            var stickyHeaderStyle = new AgendaStickyHeaderStyle
            {
                DecorationColor = (Color)FindStaticResource("teal"),
                DecorationHeight = 5,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)FindStaticResource("teal")
            };
            Resources.Add("MyStickyHeaderStyle", stickyHeaderStyle);

            var eventFrameStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView))
            {
                BasedOn = (Style)FindStaticResource("FrameStyle")
            };
            eventFrameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(15, 5, 15, 5) });
            eventFrameStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) });
            eventFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty, Value = new CornerRadius(5) });
            eventFrameStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
            eventFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.ShadowProperty, Value = FindStaticResource("ShadowValue") });
            Resources.Add("SheduleEventFrameStyle", eventFrameStyle);

            var labelDetailStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("BaseLabelMediumStyle")
            };
            labelDetailStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = PlatformFontSize(ScreenSizeFont("12", "14", "15"), ScreenSizeFont("11", "12", "13"))
            });
            Resources.Add("LabelDetailStyle", labelDetailStyle);

            var labelSubDetailStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("BaseLabelStyle")
            };
            labelSubDetailStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = PlatformFontSize(ScreenSizeFont("11", "13", "14"), ScreenSizeFont("10", "12", "13"))
            });
            labelSubDetailStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#6e6e6e") });
            Resources.Add("LabelSubDetailStyle", labelSubDetailStyle);

            var labelTitleStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("BaseLabelBoldStyle")
            };
            labelTitleStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = PlatformFontSize(ScreenSizeFont("15", "17", "18"), ScreenSizeFont("14", "16", "17"))
            });
            Resources.Add("LabelTitleStyle", labelTitleStyle);

            var defaultEventsTemplate = new DataTemplate(LoadDefaultEventsTemplate);
            Resources.Add("DefaultEventsTemplate", defaultEventsTemplate);
            var flightEventsTemplate = new DataTemplate(LoadFlightEventsTemplate);
            Resources.Add("FlightEventsTemplate", flightEventsTemplate);
            var serviceMeetingEventsTemplate = new DataTemplate(LoadServiceMeetingEventsTemplate);
            Resources.Add("ServiceMeetingEventsTemplate", serviceMeetingEventsTemplate);
            var meetingEventsTemplate = new DataTemplate(LoadMeetingEventsTemplate);
            Resources.Add("MeetingEventsTemplate", meetingEventsTemplate);

            var eventsTemplateSelector = new EventsTemplateSelector
            {
                DefaultEventTemplate = defaultEventsTemplate,
                FlightTemplate = flightEventsTemplate,
                OnlineMeetingTemplate = meetingEventsTemplate,
                PhysicalMeetingTemplate = meetingEventsTemplate,
                ServiceEventTemplate = serviceMeetingEventsTemplate
            };
            Resources.Add("EventsTemplateSelector", eventsTemplateSelector);

            // Title view
            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("60*,40*"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var titleLabel = new Label
            {
                Margin = IdiomMargin(new Thickness(30, 0, 0, 0), new Thickness(200, 0, 0, 0)),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "Calendar");
            titleGrid.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleGrid);

            // Content
            var mainGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#EFEFEF"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,60"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainStack = new StackLayout
            {
                AutomationId = "MainStack",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            AgendaView = new ScheduleCollectionView
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                IsVisible = true,
                ItemTemplate = eventsTemplateSelector,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate)
            };
            AgendaView.SetBinding(ListView.ItemsSourceProperty, "Appointments");
            AgendaView.SetBinding(ScheduleCollectionView.ScrollToItemProperty, "SelectedEvent");
            mainStack.Children.Add(AgendaView);
            mainGrid.Children.Add(mainStack);

            calendar = new RadCalendar();
            calendar.AppointmentTapped += calendar_AppointmentTapped;
            calendar.SetBinding(RadCalendar.AppointmentsSourceProperty, "AppointmentList");
            calendar.CellTapped += calendar_CellTapped;
            calendar.IsVisible = false;
            calendar.VerticalOptions = LayoutOptions.FillAndExpand;
            calendar.ViewMode = CalendarViewMode.Agenda;
            calendar.DayViewSettings = new DayViewSettings
            {
                TimelineInterval = TimeSpan.FromHours(1)
            };
            calendar.DayViewStyle = new DayViewStyle
            {
                AllDayAppointmentBackgroundColor = Color.FromHex("#C1DFDF"),
                AllDayAppointmentFontSize = 14,
                AllDayAppointmentTextColor = (Color)FindStaticResource("MarineBlack"),
                AppointmentDetailsFontSize = 12,
                AppointmentDetailsTextColor = Color.Transparent,
                AppointmentFontSize = 14,
                AppointmentTextColor = (Color)FindStaticResource("MarineBlack"),
                TimelineLabelsFontSize = 12,
                TimelineLabelsTextColor = (Color)FindStaticResource("MarineBlack")
            };
            calendar.AgendaViewSettings = new AgendaViewSettings
            {
                AgendaItemStyleSelector = agendaItemStyleSelector,
                AppointmentItemEndDateFormat = "MMM d",
                AppointmentItemStartDateFormat = "MMM d",
                AppointmentItemTimeFormat = "HH mm",
                DayItemFormat = "EEE d MMM",
                IsHeaderSticky = true,
                MonthItemFormat = "MMMM YYYY",
                StickyHeaderFormat = "MMM YYYY",
                StickyHeaderStyle = stickyHeaderStyle,
                WeekItemEndDateFormat = "dd",
                WeekItemStartDateFormat = "dd MMMM"
            };
            mainGrid.Children.Add(calendar);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(navigationBar, 1);
            mainGrid.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            progressIndicator.Style = (Style)FindStaticResource("activityIndicator");
            progressIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
            Grid.SetRowSpan(progressIndicator, 2);
            mainGrid.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.ShowFAQButtonProperty, "ShowFAQButton");
            Grid.SetRowSpan(guidancePopUp, 2);
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            mainGrid.Children.Add(guidancePopUp);

            Content = mainGrid;
        }

        /// <summary>
        /// Looks in page resources first, then application resources, and throws if neither has the
        /// key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException(key);
        }

        private static double ScreenSizeFont(string defaultSize, string large, string extraLarge)
        {
            var sizeExtension = new OnScreenSize
            {
                DefaultSize = defaultSize,
                Large = large,
                ExtraLarge = extraLarge
            };
            var value = ((IMarkupExtension)sizeExtension).ProvideValue(null);
            // The invariant culture makes "12" parse as 12.0 whatever the device locale.
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static double PlatformFontSize(double android, double iOS)
        {
            // Every platform other than iOS gets the Android size.
            return Device.RuntimePlatform == Device.iOS ? iOS : android;
        }

        private static Thickness IdiomMargin(Thickness phone, Thickness tablet)
        {
            if (Device.Idiom == TargetIdiom.Tablet)
                return tablet;
            if (Device.Idiom == TargetIdiom.Phone)
                return phone;
            // An idiom that is neither tablet nor phone gets a zero margin.
            return default(Thickness);
        }
    }
}
