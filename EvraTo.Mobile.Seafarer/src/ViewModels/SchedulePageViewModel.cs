/*
 * Builds the seafarer's schedule as a week-grouped calendar and routes taps on its rows to event,
 * travel or assignment detail pages. Each arrival at the page runs AddAppointments. It fetches
 * travel from the past year, Fly2C flight details for those travel ids, schedule events and
 * calendar events. It merges them into one ScheduleEvent list, maps each to an EventViewModel,
 * groups them by week and selects the week nearest today. The tap handlers read what that load
 * stored: AppointmentList supplies the accepted events, and fly2CTravelResponses decides whether
 * the travel page gets the Fly2C flag. Navigation therefore depends on a completed load.
 */
using DLToolkit.Forms.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SchedulePageViewModel : SeafarerBaseViewModel
    {
        private readonly ISettingService _settingService;
        private readonly IScheduleService _scheduleService;
        private readonly ITravelService _travelService;
        /// <summary>
        /// Week groups bound to the calendar, held in ascending order of Start.
        /// </summary>
        private ObservableCollection<EventWeekViewModel> appointments;
        /// <summary>
        /// Flat list of every loaded event. The event detail handler filters it for accepted
        /// events.
        /// </summary>
        private ObservableCollection<EventViewModel> appointmentsList;
        private EventWeekViewModel selectedEvent;

        public ObservableCollection<EventWeekViewModel> Appointments
        {
            get => appointments;
            set => SetProperty(ref appointments, value);
        }
        public ObservableCollection<EventViewModel> AppointmentList
        {
            get => appointmentsList;
            set => SetProperty(ref appointmentsList, value);
        }
        /// <summary>
        /// Set after each successful load to the week group whose Start is closest to today.
        /// </summary>
        public EventWeekViewModel SelectedEvent
        {
            get => selectedEvent;
            set => SetProperty(ref selectedEvent, value);
        }




        // Navigate to Event Detail View Model by taking single parameter
        private DelegateCommand<EventViewModel> _eventTapped;
        /// <summary>
        /// All three tap commands share one pattern. Each is created lazily, and each is enabled
        /// only while Busy is false, re-checked as Busy changes.
        /// </summary>
        public DelegateCommand<EventViewModel> EventTapped => _eventTapped ?? (_eventTapped = new DelegateCommand<EventViewModel>(async (obj) => await NavigateToEventDetailPage(obj), (obj) => !Busy).ObservesProperty(() => Busy));


        // Navigate to Travel Detail View Model by taking single parameter
        private DelegateCommand<EventViewModel> _flightTapped;
        public DelegateCommand<EventViewModel> FlightTapped => _flightTapped ??
            (_flightTapped = new DelegateCommand<EventViewModel>(async (obj) => await NavigateToTravelPage(obj), (obj) => !Busy).ObservesProperty(() => Busy));


        // Navigate to Service View Model by taking single parameter
        private DelegateCommand<EventViewModel> _serviceTapped;
        public DelegateCommand<EventViewModel> ServiceTapped => _serviceTapped ?? (_serviceTapped = new DelegateCommand<EventViewModel>(async (obj) => await NavigateToServicePage(obj), (obj) => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Filled by AddAppointments and read by NavigateToTravelPage. If a later load finds no
        /// travel ids, the field keeps the value stored by the earlier load.
        /// </summary>
        List<Fly2cTravelResponse> fly2CTravelResponses = null;

        public SchedulePageViewModel(IExceptionService exService, ITravelService travelService,
            ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, ISettingService settingService,
            IScheduleService scheduleService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _scheduleService = scheduleService;
            _travelService = travelService;
        }

        /// <summary>
        /// Runs on every navigation to the page, so the schedule is reloaded each time it is shown.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>
            {
                "Calendar"
            };
            SetSelectedLanguageByKey(keys);
            await AddAppointments();
        }

        #region -- Private Helpers --
        private async Task NavigateToEventDetailPage(EventViewModel obj)
        {
            try
            {
                // Taps are ignored once the app reports the session as ended.
                if (App.IsSessionOut) return;
                // Only events with status Accepted are passed along, together with the tapped
                // event itself.
                List<EventViewModel> acceptAppointment = AppointmentList.Where(x => x.Status == EventStatus.Accepted).ToList();
                NavigationParameters param = new NavigationParameters();
                param.Add(NavigationParams.EventDetail, obj);
                param.Add(NavigationParams.AcceptedAppointments, acceptAppointment);
                await Navigation.NavigateAsync(nameof(EventDetailPage), param);
                
            }
            catch (Exception)
            {
            }
          
        }
        private async Task NavigateToTravelPage(EventViewModel obj)
        {
            try
            {
                if (App.IsSessionOut) return;

                var TravelList = await  _settingService.GetTravelResponse();
                // The travel page receives a TravelResponse built from the row. StartDate becomes
                // DepartureDate, EndDate becomes ArrivalDate, and the start and end locations
                // become From and To.
                TravelResponse Travel = new TravelResponse();
                Travel.ArrivalDate = obj.EndDate;
                Travel.DepartureDate = obj.StartDate;
                Travel.From = obj.StartLocation;
                Travel.To = obj.EndLocation;
                NavigationParameters param = new NavigationParameters();
                param.Add(NavigationParams.TravelTaskId, obj.Id);
                param.Add(NavigationParams.TravelTask, Travel);
                param.Add(NavigationParams.PageTitle, Resources.SeafarerResources.ScheduleDetails);

                // This matches the row's Id against the Fly2C entries' TriId. Rows built by
                // GetScheduleEvent carry a TriId as their Id, so they find a match and get the
                // flag. Any other row yields null and no flag.
                var isFly2C = fly2CTravelResponses?.Where(x => x.TriId == obj.Id)
                    .Select(x => x.TriId)?.FirstOrDefault();

                if (!string.IsNullOrEmpty(isFly2C))
                {
                    param.Add("Fly2C", "true");
                }
                await Navigation.NavigateAsync(nameof(SeafarerTravelDetailsPage), param);
            }
            catch (Exception)
            {
            }
        }
        private async Task NavigateToServicePage(EventViewModel obj)
        {
            if (App.IsSessionOut) return;
            // The tapped event is reshaped for the assignment page: Title is used as VesselName
            // and Rank as RankDescription. Id is also passed separately as SetId.
            AcceptedNextAssignment AcceptedNextAssignment = new AcceptedNextAssignment
            {
                SetId = obj.Id,
                VesselName = obj.Title,
                StartDate = obj.StartDate,
                EndDate = obj.EndDate,
                RankDescription = obj.Rank
            };
            Busy = true;
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("AcceptedNextAssignment", AcceptedNextAssignment);
            navigationParameters.Add("AcceptedNextAssignmentDetailPageTitle", Resources.SeafarerResources.ScheduleDetails);
            navigationParameters.Add(NavigationParams.SetId, obj.Id);
            await Navigation.NavigateAsync(nameof(AcceptedNextAssignmentDetailPage), navigationParameters);
        }
        #endregion
        #region -- Appointments --

        private async Task<bool> AddAppointments()
        {
            DateTime date = DateTime.Today;
            List<EventViewModel> appointmentList;
            try
            {
                // When offline, nothing is fetched and existing collections stay as they were. The
                // finally block still runs and clears Busy.
                if (!IsConnectionEnabled) return false;

                Busy = true;
                List<ScheduleEvent> scheduleEventList = null;
                List<CalenderEvent> calenderEventList = null;
                List<TravelResponse> travelResponses = null;

                DateTime daterime = DateTime.Now;
                Console.WriteLine($"scheduleEventList");
                Console.WriteLine($"{daterime}");

                // Travel is requested from one year before today onward. The ids it returns decide
                // whether Fly2C details are fetched at all.
                await InvokeAsync(() => _travelService.GetTravelDetails(DateTime.Today.AddYears(-1)
                                    , GetCurrentCancellationToken()),
                                  result =>
                                  {
                                      travelResponses = result;
                                  });

                var Tri_Ids = travelResponses?.Select(x => x.TravelId)?.ToList();

                // With no travel, or an empty travel list, the Fly2C request is skipped.
                if (Tri_Ids != null
                    && Tri_Ids.Any())
                {
                    await InvokeAsync(() => _travelService.GetFly2CTravelDetails(Tri_Ids.ToArray(), GetCurrentCancellationToken()),
                                      result => fly2CTravelResponses = result);
                }

                // The schedule and calendar fetches pass leaveBusyFlagAlone: true, so the Busy set
                // above is cleared only by the finally block.
                await InvokeAsync(() => _scheduleService.GetScheduleEventList(GetCurrentCancellationToken()),
                                  result =>
                                  {
                                      scheduleEventList = result;
                                  }, leaveBusyFlagAlone: true);

                await InvokeAsync(() => _scheduleService.GetCalenderEvents(GetCurrentCancellationToken()),
                                 result =>
                                 {
                                     calenderEventList = result;
                                 }, leaveBusyFlagAlone: true);

                if (calenderEventList != null
                    && calenderEventList.Any())
                {
                    // Whichever source arrives first creates the list, so calendar or Fly2C
                    // entries still show when the schedule fetch returned null.
                    if (scheduleEventList == null) scheduleEventList = new List<ScheduleEvent>();
                    // Calendar events are converted and appended after the schedule events, and
                    // Fly2C flights after those. Order inside the list does not matter, because
                    // grouping and sorting follow.
                    scheduleEventList.AddRange(calenderEventList.Select(x => ScheduleEvent.GetScheduleEvent(x)).ToList());
                }

                if (fly2CTravelResponses != null
                    && fly2CTravelResponses.Any())
                {
                    if (scheduleEventList == null) scheduleEventList = new List<ScheduleEvent>();
                    scheduleEventList.AddRange(fly2CTravelResponses.Select(x => GetScheduleEvent(x)).ToList());
                }

                if (scheduleEventList != null
                    && scheduleEventList.Any())
                {
                    appointmentList = scheduleEventList.Select(x => EventViewModel.GetEventViewModel(x)).ToList();

                    // Events whose StartDate gives the same GetStartOftheWeek value share one
                    // EventWeekViewModel.
                    List<EventWeekViewModel> apppointmentGroup = appointmentList.GroupBy(e => e.StartDate.GetStartOftheWeek(), (k, g) => new EventWeekViewModel(k, g.ToList())).ToList();
                    List<EventWeekViewModel> appointmentGroupOrdered = apppointmentGroup.OrderBy(x => x.Start).ToList();

                    Appointments = new ObservableCollection<EventWeekViewModel>(appointmentGroupOrdered);

                    AppointmentList = new ObservableCollection<EventViewModel>(appointmentList.ToList());

                    // The absolute tick distance picks the nearest week on either side of today.
                    // For weeks starting 3 days ago and 5 days ahead, the one 3 days ago wins. On
                    // a tie, the stable OrderBy keeps the earlier week, because the list is
                    // already in ascending order.
                    SelectedEvent = appointmentGroupOrdered.OrderBy(t => Math.Abs((t.Start.Date - DateTime.Now.Date).Ticks)).FirstOrDefault();
                    Console.WriteLine($"scheduleEventList-End");
                    // Logs the elapsed milliseconds since the fetch began. This runs only when
                    // events were found.
                    Console.WriteLine((DateTime.Now - daterime).TotalMilliseconds);
                    return true;
                }
                // False means every source came back empty or null. Appointments, AppointmentList
                // and SelectedEvent keep their previous values.
                return false;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                // The error is reported through the exception service while IsPopUpDisplayed is
                // true. The method then returns true.
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;

                Busy = false;
                return true;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Turns a Fly2C flight into a ScheduleEvent so it appears in the calendar next to the
        /// other events. Id is the flight's TriId, which NavigateToTravelPage later matches. The
        /// numeric BookingStatus is cast to TravelBookingStatus, and Status takes the Name from
        /// that enum value's attribute.
        /// </summary>
        private ScheduleEvent GetScheduleEvent(Fly2cTravelResponse travelEvent)
        {
            var bookingStatus = (TravelBookingStatus)travelEvent.BookingStatus;
            return new ScheduleEvent
            {
                Id = travelEvent.TriId,
                Title = "Travel",
                Description = travelEvent.FlightDetails,
                StartDate = travelEvent.DepartureDateTime,
                EndDate = travelEvent.ArrivalDateTime,
                // Flight (ScheduleType 1), so the row is a flight and opens the travel details.
                ScheduleType = 1,
                EventType = 0,
                StartLocation = travelEvent.FromDesc,
                EndLocation = travelEvent.ToDesc,
                Status = bookingStatus.GetEnumAttribute().Name,
            };
        }
        #endregion
    }
}
