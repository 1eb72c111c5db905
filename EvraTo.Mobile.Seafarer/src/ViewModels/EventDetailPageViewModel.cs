/*
 * Shows the detail of one scheduled item, either a task or an online or physical meeting, and lets
 * the seafarer accept or reject it. OnNavigatedTo gets the item from the navigation parameters, or
 * fetches it by Id when a notification opened the page. For a task it then loads the task detail
 * and contact data; for a meeting it loads the reject reasons, then copies contacts and sessions
 * from the calendar entity and preselects a session. The Accept and Reject commands both run
 * Action, which either answers a task directly or goes to AcceptEvent or to the reject popup
 * handled by RejectEvent. A successful answer opens an acknowledgement popup, and closing it
 * navigates back.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.ViewModels.DataModel;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.Services.Services;
using Plugin.Connectivity;

using EvraTo.Mobile.Seafarer.Resources.Dictionary;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Busy, PageTitle, IsPopUpDisplayed, Navigation and Exception are not declared here, so they
    /// come from SeafarerBaseViewModel or its bases.
    /// </summary>
    public class EventDetailPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private readonly ITaskService _taskService;
        private readonly IScheduleService _scheduleService;
        private EventViewModel eventdetail;
        /// <summary>
        /// OnNavigatedTo reads Event.Category right after the parameter checks, so one of its three
        /// paths must have set this.
        /// </summary>
        public EventViewModel Event { get => eventdetail; set => SetProperty(ref eventdetail, value); }

        private string title;
        public string Title { get { return title; } set { SetProperty(ref title, value); } }

        TravelResponse _firstOrDefaultTravelResponse;
        public TravelResponse FirstOrDefaultTravelResponse { get { return _firstOrDefaultTravelResponse; } set { SetProperty(ref _firstOrDefaultTravelResponse, value); } }

        private bool isTravel;
        public bool IsTravel { get => isTravel; set => SetProperty(ref isTravel, value); }
        private bool isEvent;
        public bool IsEvent { get => isEvent; set => SetProperty(ref isEvent, value); }

        private DelegateCommand _openLinkCommand;
        /// <summary>
        /// The command is disabled while Busy is true, and ObservesProperty makes it re-check that
        /// condition each time Busy changes.
        /// </summary>
        public DelegateCommand OpenLinkCommand => _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(async () => await OpenLink(), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand<object> _launchPhoneDailerCommand, _launchEmailComposerCommand;
        /// <summary>
        /// Unlike most commands here, the phone and email commands have no can-execute check, so
        /// they stay usable while Busy.
        /// </summary>
        public DelegateCommand<object> LaunchPhoneDailerCommand => _launchPhoneDailerCommand ?? (_launchPhoneDailerCommand = new DelegateCommand<object>(LaunchPhoneDailer));
        public DelegateCommand<object> LaunchEmailComposerCommand => _launchEmailComposerCommand ?? (_launchEmailComposerCommand = new DelegateCommand<object>(LaunchEmailComposer));
        /// <summary>
        /// Filled by GetEventRejectReason. The setter is private and raises no change itself, so
        /// that method raises the change notification by hand.
        /// </summary>
        public List<EventRejectReason> EventRejectReasonList { get; private set; }

        private CalenderEventSession selectedSession;
        /// <summary>
        /// The one session marked IsSelected. AcceptEvent sends its Id and checks its start time
        /// for conflicts.
        /// </summary>
        public CalenderEventSession SelectedSession { get => selectedSession; set => SetProperty(ref selectedSession, value); }

        private bool canSelectSession;
        /// <summary>
        /// SelectSession ignores taps while this is false.
        /// </summary>
        public bool CanSelectSession { get => canSelectSession; set => SetProperty(ref canSelectSession, value); }
        /// <summary>
        /// Set by GetEventDetail from the event's calendar entity.
        /// </summary>
        public CalenderEvent CalenderEvent { get; private set; }
        /// <summary>
        /// Task detail loaded by SetTasks. The task branch of Action reads its RecipientId.
        /// </summary>
        public Tasks SelectedItem { get; private set; }

        private DelegateCommand _acceptCommand;
        /// <summary>
        /// Accept and Reject both run Action, which compares the passed resource text with the same
        /// resources to choose its branch.
        /// </summary>
        public DelegateCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new DelegateCommand(async () => await Action(SeafarerResources.Accept), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _rejectCommand;
        public DelegateCommand RejectCommand => _rejectCommand ?? (_rejectCommand = new DelegateCommand(async () => await Action(SeafarerResources.RejectText), () => !Busy).ObservesProperty(() => Busy));

        private bool isSessionVisible;
        /// <summary>
        /// True only for more than one session. Set by GetEventDetail.
        /// </summary>
        public bool IsSessionVisible { get => isSessionVisible; private set => SetProperty(ref isSessionVisible, value); }

        private List<EventSessionGroup> sessionGroupList;
        /// <summary>
        /// Sessions grouped by calendar date, built by GetEventDetail. It stays null when the event
        /// has no sessions.
        /// </summary>
        public List<EventSessionGroup> SessionGroupList { get => sessionGroupList; set => SetProperty(ref sessionGroupList, value); }
        private bool showRejectReasonPopup;
        /// <summary>
        /// Opened by Action when a meeting is rejected, and closed by ClosePopUpCommand or after
        /// RejectEvent's service call.
        /// </summary>
        public bool ShowRejectReasonPopup { get => showRejectReasonPopup; set => SetProperty(ref showRejectReasonPopup, value); }

        private bool isCommentErrorVisible;
        /// <summary>
        /// The two validation flags and the two border colours are reset to hidden and LightGray at
        /// the start of Action and RejectEvent. Only RejectEvent turns them on and sets a border to
        /// Red.
        /// </summary>
        public bool IsCommentErrorVisible { get => isCommentErrorVisible; set => SetProperty(ref isCommentErrorVisible, value); }

        private bool isCommentSelectValidationVisible;
        public bool IsCommentSelectionValidationVisible { get => isCommentSelectValidationVisible; set => SetProperty(ref isCommentSelectValidationVisible, value); }

        private Color selectResonBorderColor;
        public Color SelectResonBorderColor { get => selectResonBorderColor; set => SetProperty(ref selectResonBorderColor, value); }

        private Color commentBorderColor;
        public Color CommentBorderColor { get => commentBorderColor; set => SetProperty(ref commentBorderColor, value); }

        private bool isContentVisible;
        /// <summary>
        /// Kept false while OnNavigatedTo loads, and set true only once that method reaches its
        /// end.
        /// </summary>
        public bool IsContentVisible { get => isContentVisible; set => SetProperty(ref isContentVisible, value); }

        public DelegateCommand<CalenderEventSession> _sessionSelectedCommand;
        public DelegateCommand<CalenderEventSession> SessionSelectedCommand =>
            _sessionSelectedCommand ?? (_sessionSelectedCommand = new DelegateCommand<CalenderEventSession>((obj) => SelectSession(obj), (obj) => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _closePopUpCommand;
        /// <summary>
        /// Only hides the popup. The chosen reason and the comment text are kept for the next
        /// attempt.
        /// </summary>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(() => { ShowRejectReasonPopup = false; }, () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _rejectEventCommand;
        public DelegateCommand RejectEventCommand => _rejectEventCommand ?? (_rejectEventCommand = new DelegateCommand(async () => { await RejectEvent(); }, () => !Busy).ObservesProperty(() => Busy));

        private string rejectReason;
        /// <summary>
        /// Free-text comment for a rejection. It is required only when the chosen reason's
        /// description is "other", compared case-insensitively.
        /// </summary>
        public string RejectReason { get => rejectReason; set => SetProperty(ref rejectReason, value); }
        public EventRejectReason SelectedRejectReason { get => selectedRejectReason; set => SetProperty(ref selectedRejectReason, value); }

        private EventRejectReason selectedRejectReason;
        private bool showAcknowlegePopup;
        /// <summary>
        /// This flag and the message, icon and colour below are set together by DisplayAcknowleged.
        /// </summary>
        public bool ShowAcknowlegePopup { get => showAcknowlegePopup; set => SetProperty(ref showAcknowlegePopup, value); }
        /// <summary>
        /// Accepted meetings from the calling page. AcceptEvent compares the new session against
        /// them, and the notification path sets an empty list.
        /// </summary>
        public List<EventViewModel> AcceptedAppointments { get; private set; }
        private string acknowlegedMessage;
        public string AcknowlegedMessage { get => acknowlegedMessage; set => SetProperty(ref acknowlegedMessage, value); }
        private string acknowlegedIcon;
        public string AcknowlegedIcon { get => acknowlegedIcon; set => SetProperty(ref acknowlegedIcon, value); }

        private DelegateCommand _closeAcknowlegePopUpCommand;
        /// <summary>
        /// Closing the acknowledgement also leaves the page, so after any acknowledged answer the
        /// user returns to the previous page.
        /// </summary>
        public DelegateCommand CloseAcknowlegePopUpCommand => _closeAcknowlegePopUpCommand ?? (_closeAcknowlegePopUpCommand = new DelegateCommand(async () =>
        { ShowAcknowlegePopup = false; await Navigation.GoBackAsync(); }, () => !Busy).ObservesProperty(() => Busy));
        private Color acknowlegedIconColor;
        public Color AcknowlegedIconColor { get => acknowlegedIconColor; set => SetProperty(ref acknowlegedIconColor, value); }

        private async Task OpenLink()
        {
            try
            {
                var url = Event?.StartLocation;
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || Uri.TryCreate($"http://{url}", UriKind.Absolute, out uri))
                {
                    // Only http and https open the browser. Every other result falls through to
                    // the error alert below.
                    if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {
                        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                        return;
                    }
                }
                // IsPopUpDisplayed brackets the alert here and at the other alerts that set it.
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidURL, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Acts only when the command parameter is a string, which becomes the address in a mailto:
        /// URI.
        /// </summary>
        private void LaunchEmailComposer(object parameter)
        {
            if (parameter is string email)
            {
                Launcher.TryOpenAsync(new Uri(string.Format("mailto:{0}", email)));
            }
        }

        /// <summary>
        /// Any non-null parameter is turned into text with ToString and placed in a tel: URI.
        /// </summary>
        private void LaunchPhoneDailer(object contactNumber)
        {
            if (contactNumber != null)
                Launcher.TryOpenAsync(new Uri(string.Format("tel:{0}", contactNumber.ToString())));
        }

        /// <summary>
        /// The services used only by this page are kept in fields, and the shared ones go to the
        /// base class.
        /// </summary>
        public EventDetailPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
            IEventAggregator eventAggregator, IPageDialogService dialogService, IScheduleService scheduleService, ITaskService taskService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _scheduleService = scheduleService;
            _taskService = taskService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Declared async void, so navigation does not wait for the loading below. IsContentVisible
        /// hides the page until the last step.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            IsContentVisible = false;

            // Keys of the localized texts this page shows, loaded for the selected language.
            List<string> keys = new List<string> { "SelectSession", "Accept", "Accepted", "RejectInLowerCase", "ContactDetails", "RejectMeetingConfirmationQuestion", "PleaseSelectReason", "PleaseAddComment", "AddComment", "CancelText", "Confirm", "Close" };
            SetSelectedLanguageByKey(keys);

            // The direct navigation parameters are read first. The notification path below runs
            // only when EventDetail was not passed.
            if (parameters.ContainsKey(NavigationParams.EventDetail))
            {
                Event = parameters.GetValue<EventViewModel>(NavigationParams.EventDetail);
                PageTitle = "Schedule Details";
            }
            if (parameters.ContainsKey(NavigationParams.AcceptedAppointments))
            {
                AcceptedAppointments = parameters.GetValue<List<EventViewModel>>(NavigationParams.AcceptedAppointments);
                PageTitle = "Schedule Details";
            }
            // By push only the event's id comes (as on the other pages a notification opens), so
            // the event is loaded by it; no accepted appointments come with it.
            if (!parameters.ContainsKey(NavigationParams.EventDetail) && parameters.ContainsKey(NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
            {
                // The calendar event is fetched by the Id from the notification, then converted
                // through ScheduleEvent into the same EventViewModel shape the direct path
                // receives.
                var calenderEvent = await _scheduleService.GetCalenderEventId(parameters.GetValue<string>("Id"), GetCurrentCancellationToken());
                Event = EventViewModel.GetEventViewModel(ScheduleEvent.GetScheduleEvent(calenderEvent));
                AcceptedAppointments = new List<EventViewModel>();
                PageTitle = "Schedule Details";
            }
            // Tasks and meetings load different data. Other categories skip both branches and only
            // get the CanSelectSession setting below.
            if (Event.Category == EventCategory.Task)
            {
                await SetTasks(Event.Id);
            }
            if (Event.Category == EventCategory.OnlineMeeting || Event.Category == EventCategory.PhysicalMeeting)
            {
				// The reasons are loaded before the details. GetEventRejectReason clears Busy in
				// its finally block before GetEventDetail sets it again.
				await GetEventRejectReason();
				GetEventDetail();
            }

            // This runs after GetEventDetail and overrides the true it sets for events with
            // sessions. Sessions stay selectable only while the event awaits a response;
            // an accepted event still shows its chosen session highlighted but locked.
            CanSelectSession = Event.Status == EventStatus.Respond;

            // The base navigation handling runs only after this page's loading has finished.
            base.OnNavigatedTo(parameters);

            IsContentVisible = true;
        }

        /// <summary>
        /// GetEventDetail calls this while CanSelectSession is still true, so a preselected session
        /// gets marked even for an accepted event. OnNavigatedTo locks selection afterwards.
        /// </summary>
        private void SelectSession(CalenderEventSession session)
        {
            if (session is null) return;
            if (!CanSelectSession) return;
            // Every session in every group is cleared first, so at most one session is marked
            // selected. This needs SessionGroupList to exist, and it is only built when there is
            // a session.
            SessionGroupList.ForEach(sgrp => sgrp.Lists.ForEach(s => s.IsSelected = false));
            SelectedSession = session;
            SelectedSession.IsSelected = true;
        }

        /// <summary>
        /// Handles both answers. The validation display is reset first, and an event that is not
        /// awaiting a response returns silently before any service call.
        /// </summary>
        private async Task Action(string response)
        {
            IsCommentErrorVisible = false;
            IsCommentSelectionValidationVisible = false;
            SelectResonBorderColor = Color.LightGray;
            CommentBorderColor = Color.LightGray;

            if (Event.Status != EventStatus.Respond) { return; }
            try
            {
                // A task whose entity ResponseId is 60 is answered here by posting the response
                // text itself, then marking the task completed. Every other event goes to the else
                // branch.
                if (Event.Category == EventCategory.Task && Event?.Entity?.ResponseId == 60)
                {
                    AppointmentResponse AppointmentDetails = new AppointmentResponse();
                    AppointmentDetails.TaskId = Event.Id;
                    AppointmentDetails.RecipientId = SelectedItem.RecipientId;
                    AppointmentDetails.Content = new Content();
                    AppointmentDetails.Content.Text = response;

                    string id = string.Empty;

                    // The callback stores the returned id. It stays empty unless the callback
                    // runs, and an empty id ends this branch with no message.
                    await this.InvokeAsync(() => _taskService.PostInformation(GetCurrentCancellationToken(), AppointmentDetails), (res) =>
                    {
                        id = res;
                    });

                    if (!string.IsNullOrEmpty(id))
                    {
                        // The Completed value is converted to int because UpdateTaskStatus takes
                        // the status as a number.
                        int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                        TaskStatusUpdateResponse status = null;
                        await this.InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal), (res) => 
                        {
                            status = res;
                        });

                        // Only a reported OperationSuccess shows an acknowledgement. Which one
                        // depends on the response text the command passed in.
                        if (status?.OperationSuccess ?? false)
                        {
                            if (response == SeafarerResources.Accept)
                            {
                                // The date is written as the weekday name, two-digit day, month
                                // name and four-digit year.
                                DisplayAcknowleged($"Your {Event.Title} has been scheduled on {Event.StartDate:dddd, dd MMMM yyyy}", "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Check.svg", Color.FromHex("#04c19c"), "OK");
                            }
                            else if (response == SeafarerResources.RejectText)
                            {
                                DisplayAcknowleged($"You have rejected the meeting scheduled for {Event.StartDate:dddd, dd MMMM yyyy}", "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Cross.svg", Color.FromHex("#d91a1d"), "OK");
                            }
                        }
                        else
                        {
                            IsPopUpDisplayed = true;
                            await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;

                        }
                    }
                }
                else
                {
                    // For meetings the answer refers to the calendar request's Id. Accepting calls
                    // the service at once, while rejecting only opens the reason popup and leaves
                    // the call to RejectEvent.
                    var requestId = Event?.Entity?.CalenderEventEntity?.Request?.Id;
                    if (response == SeafarerResources.Accept)
                    {
                        await AcceptEvent(requestId);
                    }
                    else if (response == SeafarerResources.RejectText)
                    {
                        ShowRejectReasonPopup = true;
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors go to the exception service. Busy is cleared here and again in finally,
                // so it is false after any exit from the try block.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                Busy = false;
            }
            finally
            {
                Busy = false;
            }

        }
        /// <summary>
        /// Sends a meeting rejection after validating the popup input in order. A missing reason
        /// marks the reason picker; a reason described as "other" with an empty comment marks the
        /// comment box; otherwise it sends only when both the request Id and the reason Id are
        /// non-blank. For example, a reason with Id "3" and description "Other" plus an empty
        /// comment stops at the second check.
        /// </summary>
        private async Task RejectEvent()
        {
            bool success = false;
            var requestId = Event?.Entity?.CalenderEventEntity?.Request?.Id;
            var rejectReasonId = SelectedRejectReason?.Id;
            var rejectReasonDescription = SelectedRejectReason?.Description;
            string rejectResponseText = RejectReason;

            IsCommentSelectionValidationVisible = false;
            SelectResonBorderColor = Color.LightGray;
            IsCommentErrorVisible = false;
            CommentBorderColor = Color.LightGray;
            if (string.IsNullOrEmpty(rejectReasonId))
            {
                IsCommentSelectionValidationVisible = true;
                SelectResonBorderColor = Color.Red;
            }
            else if (rejectReasonDescription.ToLower().Equals("other") && string.IsNullOrEmpty(rejectResponseText))
            {
                IsCommentErrorVisible = true;
                CommentBorderColor = Color.Red;
            }
            else if (requestId.IsNotNullOrWhiteSpace() && rejectReasonId.IsNotNullOrWhiteSpace())
            {
                var eventUserReject = new EventUserRejectRequest()
                {
                    CrewId = GetSeafarereCrewID(),
                    EventRequestId = requestId,
                    RejectReasonId = rejectReasonId,
                    RejectResponse = rejectResponseText,
                };


                await this.InvokeAsync(() => _scheduleService.SeafarerRequestRejected(eventUserReject, GetCurrentCancellationToken()), (res) =>
                    success = res
                );

                // On success the acknowledgement replaces the reason popup. On failure the popup
                // closes and the page navigates back after the alert.
                if (success)
                {
                    DisplayAcknowleged($"You have rejected the meeting scheduled for {Event.StartDate:dddd, dd MMMM yyyy}", "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Cross.svg", Color.FromHex("#d91a1d"), "OK");
                    ShowRejectReasonPopup = false;
                }
                else
                {
                    await _dialogService.DisplayAlertAsync("Error", "Could not be Rejected, Please Try again", "OK");
                    ShowRejectReasonPopup = false;
                    await Navigation.GoBackAsync();
                }
            }


        }
        /// <summary>
        /// Accepts the meeting for SelectedSession. This needs a selected session with a non-blank
        /// Id and a non-blank request Id; otherwise the user is asked to pick a session.
        /// </summary>
        private async Task AcceptEvent(string requestId)
        {
            if (SelectedSession != null && SelectedSession.Id.IsNotNullOrWhiteSpace() && requestId.IsNotNullOrWhiteSpace())
            {
                bool sessionConflict = false;
                CalenderEventSession selectedSession = null;
                // A conflict exists when, in some already accepted appointment, the session it
                // accepted (matched through its request's SessionId) contains the new session's
                // start time, with both ends inclusive. For example, with an accepted session from
                // 09:00 to 10:00, a new start of 10:00 conflicts, while a new start of 08:30 does
                // not, because only the new start is tested.
                foreach (EventViewModel item in AcceptedAppointments)
                {
                    var sessions = item.Entity?.CalenderEventEntity?.Sessions;
                    var prevSelectedSesstionId = item.Entity?.CalenderEventEntity?.Request?.SessionId;
                    if (sessions != null && sessions.Any())
                    {

                        if (sessions.Where(x =>
                        (x.Id == prevSelectedSesstionId &&
                        (SelectedSession.StartDateTime >= x.StartDateTime &&
                        SelectedSession.StartDateTime <= x.EndDateTime))).ToList().Any())
                        {
                            // Re-runs the same filter to keep the matching session for the
                            // message. When several appointments match, the last one checked is
                            // the one shown.
                            selectedSession = sessions.Where(x =>
                        (x.Id == prevSelectedSesstionId &&
                        (SelectedSession.StartDateTime >= x.StartDateTime &&
                        SelectedSession.StartDateTime <= x.EndDateTime))).ToList().FirstOrDefault();
                            sessionConflict = true;
                        }
                    }
                }
                if (!sessionConflict)
                {
                    var eventUserAccept = new EventUserAcceptRequest
                    {
                        CrewId = GetSeafarereCrewID(),
                        EventRequestId = requestId,
                        SessionId = SelectedSession.Id
                    };
                    bool success = false;
                    // Only the boolean from the service decides between the acknowledgement and
                    // the error alert.
                    await this.InvokeAsync(() => _scheduleService.SeafarerRequestAccepted(eventUserAccept, GetCurrentCancellationToken()), (res) =>
                        success = res
                    );
                    if (success)
                    {
                        DisplayAcknowleged($"Your {Event.Title} has been scheduled for {SelectedSession.Data} on {SelectedSession.StartDateTime:dddd, dd MMMM yyyy}", "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Check.svg", Color.FromHex("#04c19c"), "OK");
                    }
                    else
                    {
                        await _dialogService.DisplayAlertAsync("Unexpected Error", "There was an error,  please try again later.", "OK");
                    }
                }
                else
                {
                    // The earlier session's start is shown as day, month and two-digit year, then
                    // hour, minutes and AM/PM marker.
                    await _dialogService.DisplayAlertAsync("Session ", $"You have already accepted this session on {selectedSession.StartDateTime:dd MM yy HH:mm tt}", "OK");
                }
            }
            else
            {
                await _dialogService.DisplayAlertAsync("Select Session", "Please select a session", "OK");
            }
        }

        /// <summary>
        /// Opens the acknowledgement popup and sets its text, icon resource and icon colour.
        /// CloseAcknowlegePopUpCommand later hides it and navigates back.
        /// </summary>
        private void DisplayAcknowleged(string acknowlegedMessage, string acknowlegedIcon, Color acknowlegedIconColor, string popupDialogOkButton)
        {
            ShowAcknowlegePopup = true;
            AcknowlegedMessage = acknowlegedMessage;
            AcknowlegedIcon = acknowlegedIcon;
            AcknowlegedIconColor = acknowlegedIconColor;
        }

        /// <summary>
        /// Loads the task detail for the given id and copies its appointment contact into Event.
        /// Returns false when there is no data connection or an exception occurs, and true
        /// otherwise, even when no detail came back.
        /// </summary>
        private async Task<bool> SetTasks(string id)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;

                    return false;
                }

                Models.UserTaskDetail userTaskDetail = null;

                await this.InvokeAsync(() => _taskService.GetTaskDetailsById(id, GetCurrentCancellationToken()), (result) => 
                {
                    userTaskDetail = result;
                });

                if (userTaskDetail != null)
                {
                    SelectedItem = UserTaskDetail.ToTasks(userTaskDetail);
                    // The first additional-data entry of Appointment type holds the contact.
                    // Without one, Event keeps its existing contact values.
                    var appointmentAdditionalData = SelectedItem.AdditionalData.Where(x => x.Type == (int)Models.Enums.AdditionalDataType.Appointment).FirstOrDefault();
                    var AppointmentDetails = appointmentAdditionalData?.Value;
                    if (AppointmentDetails != null && AppointmentDetails.ContactDetails != null)
                    {
                        var contactDetails = AppointmentDetails.ContactDetails;
                        // First name and surname are joined with one space, so a missing part
                        // still leaves that space.
                        Event.ContactName = contactDetails.Firstname + " " + contactDetails.Surname;
                        Event.ContactNumber = contactDetails.Number;
                        Event.ContactEmail = contactDetails.EmailAddress;
                        Event.AlternateContactNumber = contactDetails.AlternateNumber;
                    }

                }
                return true;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Copies contacts and sessions from the calendar entity already held by Event, with no
        /// service call. It returns early when IsConnectionEnabled is false, leaving those fields
        /// unset.
        /// </summary>
        private void GetEventDetail()
        {
            try
            {
                if (!IsConnectionEnabled) { return; }
                Busy = true;
                var calenderEvent = Event.Entity.CalenderEventEntity;
                if (calenderEvent != null)
                {
                    CalenderEvent = calenderEvent;
                    Event.ContactName = calenderEvent.ContactName;
                    Event.ContactJobTitle = calenderEvent.ContactJobTitle;
                    Event.ContactNumber = calenderEvent.ContactTel;
                    Event.ContactEmail = calenderEvent.ContactEmail;
                    Event.Session = calenderEvent.Sessions;

                    // The session picker is shown only for more than one session. A single
                    // session is selected here without a picker.
                    IsSessionVisible = calenderEvent.Sessions.Count > 1;
                    // With no sessions, no groups are built and nothing is selected, so
                    // SessionGroupList stays null.
                    if (calenderEvent.Sessions.Count > 0)
                    {
                        CanSelectSession = true;
                        // Grouping uses only the date part of each start. For example, two
                        // sessions on one day and one on the next give two groups, and
                        // IsSessionVisible is true.
                        SessionGroupList = calenderEvent.Sessions.GroupBy(e => e.StartDateTime.Value.Date, (k, g) => new EventSessionGroup(k.Date, g.ToList())).ToList();
                        // For an accepted event, the session chosen earlier is preselected, found
                        // through the request's SessionId. Otherwise only a single session is selected.
                        CalenderEventSession selectedSession = eventdetail.Status== EventStatus.Accepted ? calenderEvent.Sessions.FirstOrDefault(x => x.Id == calenderEvent.Request.SessionId) : calenderEvent.Sessions.Count == 1 ? calenderEvent.Sessions.FirstOrDefault() : null;
                        SelectSession(selectedSession);
                    }

                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                Busy = false;
            }
            finally
            {
                Busy = false;
            }

        }
        /// <summary>
        /// Loads the reasons shown in the reject popup. A null result leaves the current list
        /// unchanged, and no call is made when IsConnectionEnabled is false.
        /// </summary>
        private async Task GetEventRejectReason()
        {
            try
            {
                if (!IsConnectionEnabled) { return; }
                Busy = true;
                List<EventRejectReason> eventRejectReasonList = null;
                await this.InvokeAsync(() => _scheduleService.GetRejectReason(GetCurrentCancellationToken()), (result) =>
                {
                    eventRejectReasonList = result;
                }, null, true, true);
                

                if (eventRejectReasonList != null)
                {
                    EventRejectReasonList = eventRejectReasonList;
                    // The reason picker binds to the list, set after the page is bound.
                    RaisePropertyChanged(nameof(EventRejectReasonList));
                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                Busy = false;
            }
            finally
            {
                Busy = false;
            }
        }
    }
}
