/*
 * Builds the seafarer's calendar list and opens the detail page for a tapped entry. After
 * construction, if there is a connection, the main thread first fetches today's travel details,
 * then open appointment tasks. It merges the tasks and at most one travel entry into CalenderTask,
 * sorted by date. The fetches must run in that order because GetAllListOfEvents reads
 * FirstOrDefaultTravelResponse, which GetTravelList sets. TaskList keeps the raw tasks so that a
 * tapped CalendarTasks row can be matched back to its Tasks object for navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;
using Prism.Services;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services.Services;
using Newtonsoft.Json;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CalendarPageViewModel : SeafarerBaseViewModel
    {
        private bool _isTravelTask;
        private readonly ISettingService _settingService;
        private readonly IPageDialogService _dialogService;
        private readonly ITaskService _taskService;
        /// <summary>
        /// Raw result of the last task fetch. NavigateToTaskDetailsPage searches it by title and
        /// address, so it has to describe the same tasks that CalenderTask was built from.
        /// </summary>
        private List<Tasks> TaskList;

        private List<CalendarTasks> _calenderTask;
        private List<TravelResponse> _travelDetails;
        /// <summary>
        /// First travel record from the fetch. It is the only travel entry added to the calendar,
        /// and it is the object passed to the travel details page.
        /// </summary>
        private TravelResponse _firstOrDefaultTravelResponse;
        private CalendarTasks _calendarTaskItem;
        private string seafarereCrewID;

        private readonly ITravelService _travelService;
        private IsNotificationReadTable _isNotificationReadFromDb;
        private List<TravelResponse> _travelResponsesFromDb;
        private IAppSettings _appSettings;
        private bool IsFromNotificationMessage;

        public CalendarPageViewModel(ISecurityService security, IPageDialogService pageDialogService, Services.IExceptionService ex, IEventAggregator eventAggregator,
            INavigationService navigationService, ISettingService setting, ITaskService taskService, ISecurityService securityService,ITravelService travelService,IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _taskService = taskService;
            _dialogService = pageDialogService;
            _travelService = travelService;
            _settingService = setting;
            _appSettings = appSettings;

            // Busy is cleared in the finally of GetAllListOfEvents, the catch of
            // GetTravelList, or when there is no connection.
            Busy = true;

            // A constructor can't await, so the load is queued on the main thread. The boolean
            // results are not checked, so a failed travel fetch still lets the events load, only
            // without a travel entry.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsConnectionEnabled)
                {
                    var getTravels = await GetTravelList();
                    var getEvents = await GetAllListOfEvents();

                }
                else
                    Busy = false;
            });
        }

        public bool IsTravelTask
        {
            get => _isTravelTask;
            set => SetProperty(ref _isTravelTask, value);
        }

        public List<TravelResponse> TravelDetails
        {
            get => _travelDetails;
            set => SetProperty(ref _travelDetails, value);
        }


        public TravelResponse FirstOrDefaultTravelResponse
        {
            get => _firstOrDefaultTravelResponse;
            set => SetProperty(ref _firstOrDefaultTravelResponse, value);
        }

        public List<CalendarTasks> CalenderTask
        {
            get => _calenderTask;
            set => SetProperty(ref _calenderTask, value);
        }

        /// <summary>
        /// Works as a tap handler for the list selection. A non-null value is stored and navigation
        /// starts. The field is then reset to null and change is raised, so the view's selection
        /// clears and the same row can be tapped again. Null assignments are ignored.
        /// </summary>
        public CalendarTasks CalendarTaskItem
        {
            get => _calendarTaskItem;
            set
            {
                if (value != null)
                {
                    SetProperty(ref _calendarTaskItem, value);

                    // NavigateToTaskDetailsPage is async void and is not awaited. It gets the item
                    // before the reset below and runs synchronously up to its first await.
                    NavigateToTaskDetailsPage(_calendarTaskItem);
                    _calendarTaskItem = null;
                    RaisePropertyChanged(nameof(CalendarTaskItem));
                    
                }
            }
        }
        public IsNotificationReadTable IsNotificationReadFromDb
        {
            get { return _isNotificationReadFromDb; }
            set { SetProperty(ref _isNotificationReadFromDb, value); }
        }

        public List<TravelResponse> TravelResponsesFromDb
        {
            get { return _travelResponsesFromDb; }
            set { SetProperty(ref _travelResponsesFromDb, value); }
        }

        /// <summary>
        /// Loads the localized texts for the two keys and reads the optional navigation parameters.
        /// A missing key leaves the earlier value of that field unchanged.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            List<string> keyList = new List<string>() { "Calendar", "CalendarNoAppointmentsMessage" };
            SetSelectedLanguageByKey(keyList);

            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }

            if (parameters.ContainsKey("CrewID"))
                seafarereCrewID = parameters.GetValue<string>("CrewID");

            IsCalenderNotifiationVisible = _appSettings.IsCalendarNotificationVisible;
        }

        /// <summary>
        /// InvokeAsync passes the service result to the callback, which assigns TravelDetails. It
        /// returns false after reporting an error. Because there is no finally here, the catch
        /// clears Busy itself.
        /// </summary>
        private async Task<bool> GetTravelList()
        {
            try
            {
                Busy = true;

                await InvokeAsync(() => _travelService.GetTravelDetails(DateTime.Today, GetCurrentCancellationToken()),
                                  result => TravelDetails = result);
                // A null or empty list gives null here, and GetAllListOfEvents then adds no travel
                // entry.
                FirstOrDefaultTravelResponse = TravelDetails ?.FirstOrDefault();
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                Busy = false;
                return false;
            }
        }


        /// <summary>
        /// Fetches open appointment tasks and builds the calendar rows from them and from the first
        /// travel record. It then sorts the rows and sets the first/last flags and the empty-state
        /// flag. Busy is always cleared in finally.
        /// </summary>
        private async Task<bool> GetAllListOfEvents()
        {
            try
            {
                // Asks the server only for tasks whose status is Open and whose additional data is
                // of type Appointment.
                var getTasksRequest = new GetTasksRequest
                {
                    UserType = "ApiClientUser",
                    
                    statusFilter = new List<string> { "Open" },
                    additionalDataFilter = new List<string> { "Appointment" }

                };

                var reuest = JsonConvert.SerializeObject(getTasksRequest);

                await InvokeAsync(() => _taskService.GetFilterListOfTasks(GetCurrentCancellationToken(), getTasksRequest), 
                                  result => TaskList = result);

                // A new list on each run, so repeated loads don't pile up entries.
                CalenderTask = new List<CalendarTasks>();

                if (TaskList != null && TaskList.Count > 0)
                {
                    foreach (var task in TaskList)
                    {
                        // A task is kept only if it has additional data and the start date of its
                        // first entry is today or later. A null Value makes the comparison null,
                        // which counts as false, so that task is skipped.
                        if (task.AdditionalData != null && task.AdditionalData.Count > 0 && ((task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.Date) >= DateTime.Now.Date))
                        {
                            // If the start and end give the same "ddd MMM dd" text, Date is that
                            // single text. Otherwise it is start text, a hyphen, then end text.
                            // The time is hidden when the start is exactly 00:00, which is taken
                            // as having no time.
                            CalenderTask.Add(new CalendarTasks
                            {
                                Title = task.Title,
                                Address = task.AdditionalData.FirstOrDefault().Value?.ContactDetails.Address,
                                TaskType = "CalendarTask",
                                Date = task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.ToString("ddd MMM dd") == task.AdditionalData[0].Value?.EndDateUTC.ToString("ddd MMM dd") ?
                                task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.ToString("ddd MMM dd") : task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.ToString("ddd MMM dd") +
                                "-" + task.AdditionalData.FirstOrDefault().Value?.EndDateUTC.ToString("ddd MMM dd"),
                                Time = task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.ToString("HH:mm"),
                                IsTimeVisible = task.AdditionalData.FirstOrDefault().Value?.StartDateUTC.ToString("HH:mm") == "00:00" || task.AdditionalData.FirstOrDefault().Value == null ? false : true,
                                IsAdresssVisibile = string.IsNullOrEmpty(task.AdditionalData.FirstOrDefault().Value?.ContactDetails.Address) ? false : true,
                                IsTravelTask = false,
                                SortingDate = task.AdditionalData.FirstOrDefault().Value.StartDateUTC
                            });
                        }
                        
                    }
                }

                // The travel row is added after the tasks. Because OrderBy is stable, it stays
                // behind any task with an equal SortingDate.
                if (FirstOrDefaultTravelResponse != null)
                {
                    // Both From and To give "From-To" (for example "A" and "B" give "A-B"). If
                    // only one is set, that one is used. If neither is set, the result is empty,
                    // which hides the address.
                    var address = (!string.IsNullOrEmpty(FirstOrDefaultTravelResponse.From) && !string.IsNullOrEmpty(FirstOrDefaultTravelResponse.To)) ? FirstOrDefaultTravelResponse.From + "-" + FirstOrDefaultTravelResponse.To : (!string.IsNullOrEmpty(FirstOrDefaultTravelResponse.From) ? FirstOrDefaultTravelResponse.From : (!string.IsNullOrEmpty(FirstOrDefaultTravelResponse.To) ? FirstOrDefaultTravelResponse.To : string.Empty));

                    CalenderTask.Add(new CalendarTasks
                    {
                        Title = SeafarerResources.TravelTaskTitle,
                        TaskType = "Travel",
                        Address = address,
                        Time = FirstOrDefaultTravelResponse.DepartureDate == null ? null : FirstOrDefaultTravelResponse.DepartureDate.Value.ToString("HH:mm"),
                        Date = FirstOrDefaultTravelResponse.DepartureDate == null ? null : FirstOrDefaultTravelResponse.DepartureDate.Value.ToString("ddd MMM dd"),
                        IsTimeVisible = FirstOrDefaultTravelResponse.DepartureDate == null ? false :!(FirstOrDefaultTravelResponse.DepartureDate.Value.ToString("HH:mm").Equals("00:00")),
                        IsAdresssVisibile = string.IsNullOrEmpty(address) ? false : true,
                        IsTravelTask = true,
                        SortingDate = FirstOrDefaultTravelResponse.DepartureDate == null ? DateTime.MinValue : (FirstOrDefaultTravelResponse.DepartureDate.Value.Date)
                    });
                }
                 
                // Task rows keep their start time in SortingDate. A travel row on the same day
                // therefore sorts before tasks later than 00:00 on that day.
                if (CalenderTask?.Count > 0)
                {
                    CalenderTask = CalenderTask.OrderBy(x => x.SortingDate).ToList();
                    // The view gets markers for the ends of the list. With a single row, both
                    // flags are set on the same item.
                    CalenderTask.FirstOrDefault().IsFirstItem = true;
                    CalenderTask.LastOrDefault().IsLastItem = true;
                    // Switches off the empty-state message; the else branch switches it on when
                    // there are no rows at all.
                    IsNoPageInfoAvailable = false;
                }
                else
                    IsNoPageInfoAvailable = true;


                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Opens the detail page that matches the tapped row. It does nothing when the session is
        /// out. It is async void, so every exception is caught and reported here.
        /// </summary>
        private async void NavigateToTaskDetailsPage(CalendarTasks selectedListItem)
        {
            try
            {
                if (!App.IsSessionOut)
                {
                    NavigationParameters navParam = new NavigationParameters();
                    if (selectedListItem.TaskType == "CalendarTask")
                    {
                        // The row holds no task reference, so the task is found again by title
                        // plus the address of its first additional data. If several tasks match,
                        // the first one in TaskList is used.
                        Tasks selectedTask = TaskList.Where(r => r.Title.Equals(selectedListItem.Title) && r.AdditionalData.FirstOrDefault().Value.ContactDetails.Address == selectedListItem.Address)?.FirstOrDefault();

                        navParam.Add("SelectedItem", selectedTask);

                        // An Appointment type on the first additional data entry goes to
                        // ViewMedicalDetailsPage. Otherwise ResponseDataTypeName Appointment or
                        // Information opens AppointmentPage with a matching TaskType. Any other
                        // value goes to ViewMedicalDetailsPage.
                        if (selectedTask.AdditionalData?.Count > 0 && selectedTask.AdditionalData[0]?.TypeDescription == SeafarerResources.Appointment)
                        {
                            await Navigation.NavigateAsync("ViewMedicalDetailsPage", navParam);
                        }
                        else
                        {
                            if (selectedTask.ResponseDataTypeName == SeafarerResources.Appointment)
                            {
                                navParam.Add("TaskType", SeafarerResources.Appointment);
                                await Navigation.NavigateAsync("AppointmentPage", navParam);
                            }
                            else if (selectedTask.ResponseDataTypeName == SeafarerResources.Information)
                            {
                                navParam.Add("TaskType", SeafarerResources.Information);
                                await Navigation.NavigateAsync("AppointmentPage", navParam);
                            }
                            else
                            {
                                await Navigation.NavigateAsync("ViewMedicalDetailsPage", navParam);
                            }
                        }
                    }
                    else if (selectedListItem.TaskType == "Travel")
                    {
                        // Only one travel row is ever built, so the stored first travel response
                        // is passed instead of anything read from the row.
                        navParam.Add("TravelTask", this.FirstOrDefaultTravelResponse);
                        await Navigation.NavigateAsync("SeafarerTravelDetailsPage", navParam);
                    }

                    CalendarTaskItem = null;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }
    }
}
