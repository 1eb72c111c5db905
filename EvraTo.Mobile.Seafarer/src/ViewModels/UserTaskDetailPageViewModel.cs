/*
 * Backs the detail page for one seafarer task. OnNavigatingTo resolves the task from navigation
 * parameters or by id from the task service. It then derives the page's visibility flags and
 * `_responseType` from the task's status, group and response data type, and loads any response
 * already stored. Later commands post the user's response (a date, free text or an accept/reject
 * choice) and then set the task to Completed, reopen it, open its external link, or go to a
 * document upload page. The commands share `SelectedItem`, `_responseType` and `status`, bracket
 * their service calls with `Busy` and `AllowNavigation`, and report through
 * `_isOperationPerformed` whether anything changed when the page is left.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class UserTaskDetailPageViewModel : SeafarerBaseViewModel
    {
        #region Private Fields

        private UserTaskDetail taskDetail;
        private Tasks _selectedItem;
        /// <summary>
        /// Set from the "IsFromNotificationMessage" navigation parameter; Back only navigates back
        /// when this is true.
        /// </summary>
        private bool IsFromNotificationMessage;
        private Content _appointmentResponse;
        private DelegateCommand<string> _markTaskCompleteCommand;
        private DelegateCommand _markTaskOpenCommand;
        private DelegateCommand _externalLinkCommand;
        private DelegateCommand _docUploadCommand;
        private readonly ITaskService _taskService;
        /// <summary>
        /// Holds the result of the most recent UpdateTaskStatus call from either MarkasCompleted or
        /// MarkTaskOpen, so a later read can see a value left by the other command.
        /// </summary>
        private TaskStatusUpdateResponse status;
        private readonly IPageDialogService _dialogService;
        private bool _isMarkCompleteButtonVisible;
        private bool _isMarkUndoButtonVisible;
        private string _date;
        private string _info;
        private bool _isDocumentNameVisible;
        private bool _isDocUploadButtonVisible;
        private bool _isUrlVisible;
        /// <summary>
        /// Set once in OnNavigatingTo to the Appointment, Information or AcceptReject resource
        /// value, and null for any other kind of task; every response branch in MarkasCompleted and
        /// GetAppointmentDetails switches on it.
        /// </summary>
        private string _responseType;
        /// <summary>
        /// Sent as "ShouldRefresh" in OnNavigatedFrom so the page navigated to can tell whether
        /// this task changed while the page was open.
        /// </summary>
        private bool _isOperationPerformed;
        private string _url;
        private string _urlInfo;
        private string _additionalInformation;
        private bool _IsDocumentInstructionVisible;
        private bool isOnlineTraining;
        private bool _isInfoEditorVisible;
        private bool _isDateEntryVisible;
        private bool _isAcceptRejectVisible;
        private bool _isMarkUndoLayoutVisible;
        private TaskAdditionalDataValue _contactDetails;
        private bool _isEnable;
        private TaskAdditionalDataValue appointmentDetails;
        private string response;
        private bool isAcceptRejectResponseVisible;
        private bool showAdditionalAppointmentDetails;
        private string appointmentDuration;
        private bool _isTaskComplete;

        #endregion

        /// <summary>
        /// Rebuilt on every OnNavigatingTo with the parameters needed to reopen this page, and
        /// later handed to the upload pages so they can navigate back here on completion.
        /// </summary>
        private NavigationParameters _parameters;
        private string docUploadButtonText;

        /// <summary>
        /// Stores the task and dialog services for the commands; the other dependencies go to the
        /// base view model.
        /// </summary>
        public UserTaskDetailPageViewModel(IExceptionService exService
            , ISecurityService securityService
            , INavigationService navigationService
            , Prism.Events.IEventAggregator eventAggregator
            , ITaskService taskService
            , IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _taskService = taskService;
            _dialogService = pageDialogService;
        }

        #region Public Properties
        public Tasks SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public TaskAdditionalDataValue ContactDetails
        {
            get { return _contactDetails; }
            set { SetProperty(ref _contactDetails, value); }
        }

        public bool IsEnable
        {
            get => _isEnable;
            set { SetProperty(ref _isEnable, value); }
        }
        public bool IsMarkCompleteButtonVisible
        {
            get => _isMarkCompleteButtonVisible;
            set => SetProperty(ref _isMarkCompleteButtonVisible, value);
        }

        public bool IsTaskComplete
        {
            get => _isTaskComplete;
            set => SetProperty(ref _isTaskComplete, value);
        }

        public string Response
        {
            get => response;
            set => SetProperty(ref response, value);
        }
        public bool IsAcceptRejectResponseVisible
        {
            get => isAcceptRejectResponseVisible;
            set => SetProperty(ref isAcceptRejectResponseVisible, value);
        }
        public bool IsMarkUndoButtonVisible
        {
            get => _isMarkUndoButtonVisible;
            set => SetProperty(ref _isMarkUndoButtonVisible, value);
        }
        public string Information
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }
        public bool IsOnlineTraining
        {
            get => isOnlineTraining;
            set => SetProperty(ref isOnlineTraining, value);
        }
        public bool IsDocumentNameVisible
        {
            get => _isDocumentNameVisible;
            set => SetProperty(ref _isDocumentNameVisible, value);
        }

        public bool IsDocUploadButtonVisible
        {
            get => _isDocUploadButtonVisible;
            set => SetProperty(ref _isDocUploadButtonVisible, value);
        }

        public bool IsExternalLinkVisible
        {
            get => _isUrlVisible;
            set => SetProperty(ref _isUrlVisible, value);
        }

        public bool IsDocumentInstructionVisible
        {
            get => _IsDocumentInstructionVisible;
            set => SetProperty(ref _IsDocumentInstructionVisible, value);
        }

        public string URL
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }
        public string URLInfo
        {
            get => _urlInfo;
            set => SetProperty(ref _urlInfo, value);
        }

        public TaskAdditionalDataValue AppointmentDetails
        {
            get => appointmentDetails;
            set => SetProperty(ref appointmentDetails, value);
        }
        /// <summary>
        /// Only OnNavigatingTo sets this, after checking whether the appointment carries any
        /// non-blank subject, contact, sender or text field.
        /// </summary>
        public bool ShowAdditionalAppointmentDetails
        {
            get => showAdditionalAppointmentDetails;
            private set => SetProperty(ref showAdditionalAppointmentDetails, value);
        }
        public string AdditionalInformation
        {
            get => _additionalInformation;
            set => SetProperty(ref _additionalInformation, value);
        }
        public string Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        public bool IsInfoEditorVisible
        {
            get => _isInfoEditorVisible;
            set => SetProperty(ref _isInfoEditorVisible, value);
        }
        public string AppointmentDuration
        {
            get => appointmentDuration;
            set => SetProperty(ref appointmentDuration, value);
        }
        public bool IsDateEntryVisible
        {
            get => _isDateEntryVisible;
            set => SetProperty(ref _isDateEntryVisible, value);
        }

        public bool IsAcceptRejectVisible
        {
            get => _isAcceptRejectVisible;
            set => SetProperty(ref _isAcceptRejectVisible, value);
        }
        /// <summary>
        /// Backed by `_isMarkUndoLayoutVisible`; set true for appointment tasks once a date has
        /// been submitted or loaded.
        /// </summary>
        public bool IsMarkLayoutVisible
        {
            get => _isMarkUndoLayoutVisible;
            set => SetProperty(ref _isMarkUndoLayoutVisible, value);
        }
        /// <summary>
        /// Each command is created on first access and cached in its field. The string parameter
        /// carries the accept/reject choice from the view and is posted as the response text only
        /// for AcceptReject tasks.
        /// </summary>
        public DelegateCommand<string> MarkTaskCompleteCommand => _markTaskCompleteCommand
            ?? (_markTaskCompleteCommand = new DelegateCommand<string>(async (param) => await MarkasCompleted(param)));
        public DelegateCommand MarkTaskOpenCommand => _markTaskOpenCommand
            ?? (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));
        public DelegateCommand ExternalLinkOpenCommand => _externalLinkCommand
            ?? (_externalLinkCommand = new DelegateCommand(async () => await OpenExternalLink()));
        public DelegateCommand DocUploadCommand => _docUploadCommand
            ?? (_docUploadCommand = new DelegateCommand(async () => await OpenDocUpload()));

        public string DocUploadButtonText
        {
            get => docUploadButtonText;
            set { SetProperty(ref docUploadButtonText, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Validates the input for the current response type, posts it through PostInformation, and
        /// only when that returns a non-empty id sets the task to Completed with UpdateTaskStatus.
        /// Posting first means the status never moves to Completed without a stored response. On
        /// success it switches the buttons to the completed layout for that response type.
        /// </summary>
        private async Task MarkasCompleted(string param)
        {
            try
            {
                // Returns silently when the session has ended, before any alert or busy state.
                if (App.IsSessionOut)
                    return;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Only appointment tasks need a date; a null `_responseType` skips validation
                // entirely and posts a Content with no text.
                if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Appointment)
                {
                    string Error = "";
                    // All formats are day-first, with one- or two-digit day and month and a two-
                    // or four-digit year. The invariant culture is used, so '/' is matched
                    // literally and the century of a two-digit year follows its calendar.
                    string[] formats = new string[] { "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };

                    // The date must parse in one of the listed formats. For example, "5/3/24"
                    // matches "d/M/yy" and gives 5 March 2024 under the invariant Gregorian
                    // calendar. Empty or unparsable text goes to the AppointmentValidDate alert
                    // instead.
                    if (!string.IsNullOrEmpty(Date) && DateTime.TryParseExact(Date, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime NewNextDate))
                    {
                        // The comparison is strict and parsed dates carry no time part, so today's
                        // date is accepted and only earlier days are refused.
                        if (NewNextDate < DateTime.Today)
                        {
                            Error = SeafarerResources.ValidIssueDate;
                            IsPopUpDisplayed = true;
                            await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.AppointmentFutureDate, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                            return;
                        }

                        // Normalises the date so the posted text is always two-digit day and month
                        // with a four-digit year, e.g. "5/3/24" becomes "05/03/2024". The page
                        // shows this normalised value.
                        Date = NewNextDate.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Error = SeafarerResources.ValidIssueDate;
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.AppointmentValidDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Information)
                {
                    // Information tasks need some non-empty text before anything is posted.
                    if (string.IsNullOrEmpty(Information))
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Information, SeafarerResources.AppointmentInfo, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }

                    if (IsEntryTextValid(Information))
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }

                // From here until the end of the method the page is busy and navigation is
                // blocked. The reset after the catch block runs whether the calls succeed, fail or
                // throw.
                AllowNavigation = false;
                Busy = true;
                // A fresh Content per submission keeps text from an earlier attempt from being
                // posted again.
                _appointmentResponse = new Content();
                // This local named AppointmentDetails hides the property of the same name for the
                // rest of the method; the property itself is left unchanged here.
                AppointmentResponse AppointmentDetails = new AppointmentResponse
                {
                    TaskId = SelectedItem.Id,
                    RecipientId = SelectedItem.RecipientId
                };

                if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Appointment)
                {
                    _appointmentResponse.Text = Date;
                }
                else if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Information)
                {
                    _appointmentResponse.Text = Information;
                }
                else if (!string.IsNullOrEmpty(_responseType) && _responseType == CommonResourceConstants.AcceptReject)
                {
                    // For AcceptReject the chosen value is both posted and shown at once through
                    // Response.
                    _appointmentResponse.Text = param;
                    Response = param;
                }

                AppointmentDetails.Content = _appointmentResponse;
                string id = string.Empty;
                // The returned id reaches `id` only through the callback. If the callback is not
                // run, `id` stays empty and the else branch reports an error.
                await InvokeAsync(() => _taskService.PostInformation(GetCurrentCancellationToken(), AppointmentDetails)
                , (res) =>
                {
                    id = res;
                });

                if (!string.IsNullOrEmpty(id))
                {
                    // Converts the enum member to its underlying integer, the form
                    // UpdateTaskStatus takes.
                    int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                    await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal)
                    , (res) => status = res);
                    // Reads `status` as written by the callback of the UpdateTaskStatus call just
                    // above.
                    if (status.OperationSuccess)
                    {
                        IsMarkCompleteButtonVisible = false;
                        // Records in the app properties that a task was modified, so code reading
                        // Key.TaskModified can react.
                        AppProperties.SetAppProperty(Key.TaskModified, true);
                        if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Appointment)
                        {
                            IsMarkUndoButtonVisible = false;
                            IsMarkLayoutVisible = true;
                        }
                        if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Information)
                        {
                            IsMarkUndoButtonVisible = true;
                            IsMarkLayoutVisible = false;
                        }
                        if (!string.IsNullOrEmpty(_responseType) && _responseType == CommonResourceConstants.AcceptReject)
                        {
                            IsMarkUndoButtonVisible = false;
                            IsMarkLayoutVisible = false;
                            IsAcceptRejectVisible = false;
                            IsAcceptRejectResponseVisible = true;
                        }
                        // IsMarkCompleteButtonVisible was just set false, so this leaves IsEnable
                        // false after a successful completion.
                        if (IsMarkCompleteButtonVisible)
                            IsEnable = true;
                        else
                            IsEnable = false;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    // `status` here may still hold a result from an earlier status update, or be
                    // null. When it is null, the TryAgain text is shown.
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status?.ErrorMessage ?? SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }

                // Set whenever the method gets this far without an exception, whichever branch
                // above ran.
                _isOperationPerformed = true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }
        /// <summary>
        /// Sets the task back to Open. AcceptReject tasks return to the accept/reject choice; every
        /// other task shows the mark-complete button again. Unlike MarkasCompleted, it has no
        /// session check and posts no response.
        /// </summary>
        private async Task MarkTaskOpen()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                AllowNavigation = false;
                Busy = true;
                // TaskStatus.Open is converted to its underlying integer for the service, as in
                // MarkasCompleted.
                int TaskStatusVal = Convert.ToInt32(TaskStatus.Open);
                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal)
                , (result) => status = result);

                // On failure the error message from the service is shown and no flag changes.
                if (status.OperationSuccess)
                {
                    if (!string.IsNullOrEmpty(_responseType) && _responseType == CommonResourceConstants.AcceptReject)
                    {
                        IsMarkCompleteButtonVisible = false;
                        IsMarkUndoButtonVisible = false;
                        IsMarkLayoutVisible = false;
                        IsAcceptRejectVisible = true;
                        IsAcceptRejectResponseVisible = false;
                    }
                    else
                    {
                        IsMarkCompleteButtonVisible = true;
                        IsMarkUndoButtonVisible = false;
                        // Only the non-AcceptReject branch flags the task for refresh when the
                        // page is left.
                        _isOperationPerformed = true;
                        if (IsMarkCompleteButtonVisible)
                            IsEnable = true;
                        else
                            IsEnable = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }

        /// <summary>
        /// Opens the URL of the first SystemUrlLink entry in the system browser.
        /// </summary>
        private async Task OpenExternalLink()
        {
            try
            {

                // If AdditionalData has no SystemUrlLink entry, or that entry has no URL, `url` is
                // null.
                string url = SelectedItem.AdditionalData.Where(x => x.Type == (int)Models.Enums.AdditionalDataType.SystemUrlLink).FirstOrDefault()?.Value?.Url?.ToString();
                if ((Uri.TryCreate(url, UriKind.Absolute, out var uri) || Uri.TryCreate("http://" + url, UriKind.Absolute, out uri)) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.InvalidURL, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// Sends the user to an upload page for this task's outcome document, passing along the
        /// parameters needed to come back here afterwards.
        /// </summary>
        private async Task OpenDocUpload()
        {
            try
            {
                if (App.IsSessionOut)
                    return;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                // `_parameters` already holds what OnNavigatingTo received. Adding TaskId makes
                // the return navigation reload the task through SetTasks, so the page shows the
                // status after the upload.
                _parameters.Add(NavigationParams.TaskId, SelectedItem.Id);
                NavigationParameters navParam = new NavigationParameters();
                navParam.Add("TaskDetail", SelectedItem);
                navParam.Add("PageName", "TasksDetailsPage");
                navParam.Add(NavigationParams.OnCompletePageParameters, _parameters);
                // The upload flow navigates to this page with OnCompletePageParameters when it
                // finishes.
                navParam.Add(NavigationParams.OnCompletePage, "UserTasksDetailPage");
                // A task tied to an existing crew document record replaces that record's scan. The
                // MyDocuments built here identifies the record, its document type and the task.
                // Otherwise the user enters metadata for a new document.
                if (SelectedItem.CrewDocumentRecordId.IsNotNullOrWhiteSpace())
                {
                    navParam.Add(NavigationParams.MissingScan, new MyDocuments
                    {
                        DocID = SelectedItem.OutcomeDocumentData.DocumentTypeId,
                        DocumentName = SelectedItem.OutcomeDocumentData.DocumentName,
                        CrewDocumentId = SelectedItem.CrewDocumentRecordId,
                        TaskId = SelectedItem.Id
                    });
                    await Navigation.NavigateAsync("ExpiringCertsUploadPage", navParam);
                }
                else
                {
                    await Navigation.NavigateAsync("DocumentMetaDataPage", navParam);

                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the responses stored for the task and shows the latest one in the field that
        /// matches `_responseType`. It returns quietly when offline, with no alert.
        /// </summary>
        private async Task GetAppointmentDetails()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                    return;

                AllowNavigation = false;
                Busy = true;
                _appointmentResponse = new Content();

                List<AppointmentResponse> appointmentDetails = null;
                // The list arrives through the callback. If it is null or empty, nothing on the
                // page changes.
                await InvokeAsync(() => _taskService.GetInformation(GetCurrentCancellationToken(), SelectedItem.Id)
                , (res) => { appointmentDetails = res; });
                if (appointmentDetails != null && appointmentDetails.Count > 0)
                {
                    // The last entry is taken as the current response; with three stored
                    // responses, index 2 is used.
                    int Count = appointmentDetails.Count;

                    if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Appointment)
                    {
                        Date = appointmentDetails[Count - 1].Content.Text;
                        IsMarkUndoButtonVisible = false;
                        IsMarkLayoutVisible = true;
                    }
                    if (!string.IsNullOrEmpty(_responseType) && _responseType == CommonResourceConstants.AcceptReject)
                    {
                        Response = appointmentDetails[Count - 1].Content.Text;
                        IsAcceptRejectResponseVisible = true;
                        IsMarkUndoButtonVisible = false;
                        IsMarkLayoutVisible = false;
                    }
                    if (!string.IsNullOrEmpty(_responseType) && _responseType == SeafarerResources.Information)
                    {
                        Information = appointmentDetails[Count - 1].Content.Text;
                        IsMarkUndoButtonVisible = true;
                        IsMarkLayoutVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the commands, this logs the error without setting IsPopUpDisplayed.
                Exception.Error(GetType().Name, ex);
            }
            AllowNavigation = true;
            Busy = false;
        }

        /// <summary>
        /// Runs in this order: localise the labels, rebuild `_parameters`, resolve SelectedItem,
        /// then configure the page from it. As async void, the awaits here do not hold up
        /// navigation, and the page can render before the task loads.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            List<string> languageKeys = new List<string>
            {
                "Task", "StatusColon", "ToBeCompletedBy", "CompletedOnWithColon", "TrainingNameColon", "DocumentColon",
                "DocumentInstruction", "FromWithColon", "ToWithColon", "DurationWithColon", "AddressColon",
                "AdditionalInformation", "ContactDetailsTitle", "Note", "SurnameTitle", "FirstName", "Email", "Address",
                "NumberTitle", "AlternateNumberTitle", "ExternalLinks", "Accept", "RejectText", "MarkComplete",
                "AddDocument", "Complete", "Uncheck"
            };
            // Loads the localised text for each label key the page binds to.
            SetSelectedLanguageByKey(languageKeys);
            _parameters = new NavigationParameters();
            // A task object passed directly is used as is and kept in `_parameters` for the return
            // trip from the upload pages.
            if (parameters.ContainsKey("SelectedItem"))
            {
                SelectedItem = parameters.GetValue<Tasks>("SelectedItem");
                _parameters.Add("SelectedItem", SelectedItem);
            }
            // A notification supplies only an id, so the task is fetched from the service. If a
            // TaskId is also present, the task is fetched again below and the second result
            // replaces SelectedItem.
            if (parameters.ContainsKey(NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
            {
                string id = parameters.GetValue<string>("Id");
                _parameters.Add("Id", id);
                await SetTasks(id);
            }
            // Present when an upload page navigates back here. The task is reloaded so its new
            // status is shown.
            if (parameters.ContainsKey(NavigationParams.TaskId))
            {
                string id = parameters.GetValue<string>(NavigationParams.TaskId);
                await SetTasks(id);
            }
            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }
            // Without a task nothing is configured, and every flag keeps its default of false.
            if (SelectedItem != null)
            {
                if (IsDocInstructionVisible())
                {
                    IsDocumentInstructionVisible = true;
                }

                IsTaskComplete = SelectedItem.StatusDescription == "Completed";
                // `&&` binds tighter than `?:`, so the button shows only for an Open task the user
                // may complete.
                IsMarkCompleteButtonVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Open" ? true : false;
                IsEnable = IsMarkCompleteButtonVisible ? true : false;
                // A group description containing "training" in any letter case marks online
                // training. For such tasks every response-type branch below is skipped and only
                // the final else applies.
                IsOnlineTraining = SelectedItem.TaskGroupDescription.ToLower().Contains("training");
                // Document tasks the user can complete while Open or Overdue get the upload flow
                // instead of mark buttons. The upload button appears only when Open, so an Overdue
                // task shows its document name but cannot be uploaded from here.
                if (!IsOnlineTraining && SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.ResponseDataTypeName == "Document" && (SelectedItem.Status == (int)TaskStatusKey.Open || SelectedItem.Status == (int)TaskStatusKey.Overdue))
                {
                    IsMarkCompleteButtonVisible = false;
                    IsMarkUndoButtonVisible = false;
                    if (!IsOnlineTraining && SelectedItem.OutcomeDocumentData != null && !string.IsNullOrWhiteSpace(SelectedItem.OutcomeDocumentData.DocumentName))
                    {
                        IsDocumentNameVisible = true;
                    }
                    if (SelectedItem.Status == (int)TaskStatusKey.Open)
                        IsDocUploadButtonVisible = true;
                    // Video tasks label the upload button AddAttachment; every other document task
                    // uses AddDocument.
                    if (SelectedItem.TaskType == (int)TaskType.Video)
                        DocUploadButtonText = SeafarerResources.AddAttachment;
                    else
                        DocUploadButtonText = SeafarerResources.AddDocument;
                }
                else if (!IsOnlineTraining && SelectedItem.ResponseDataTypeName == SeafarerResources.Appointment)
                {
                    // Appointment tasks take a date entry, which MarkasCompleted validates and
                    // posts.
                    _responseType = SeafarerResources.Appointment;
                    IsInfoEditorVisible = false;
                    IsDateEntryVisible = true;
                }
                else if (!IsOnlineTraining && SelectedItem.ResponseDataTypeName == SeafarerResources.Information)
                {
                    _responseType = SeafarerResources.Information;
                    IsInfoEditorVisible = true;
                    IsDateEntryVisible = false;
                    // A completed Information task the user may complete can be reopened through
                    // the undo button.
                    IsMarkUndoButtonVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Completed" ? true : false;
                }
                else if (!IsOnlineTraining && SelectedItem.ResponseDataTypeName == CommonResourceConstants.AcceptReject)
                {
                    // AcceptReject tasks replace the mark-complete button with accept/reject
                    // buttons, shown only while the task is Open and the user may complete it.
                    _responseType = CommonResourceConstants.AcceptReject;
                    IsMarkCompleteButtonVisible = false;
                    IsInfoEditorVisible = false;
                    IsDateEntryVisible = false;
                    IsAcceptRejectVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Open" ? true : false;
                }
                else
                {
                    // Covers training tasks, document tasks not Open or Overdue, and any other
                    // response type. Undo shows only for completed non-document tasks.
                    IsMarkUndoButtonVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Completed" && SelectedItem.ResponseDataTypeName != "Document" ? true : false;
                }

                if (SelectedItem?.AdditionalData != null && SelectedItem.AdditionalData.Count > 0)
                {
                    // Only the first entry of each additional data type is used; any later entries
                    // of the same type are ignored.
                    var additionalDataURL = SelectedItem.AdditionalData.Where(x => x.Type == (int)Models.Enums.AdditionalDataType.SystemUrlLink).FirstOrDefault();
                    URL = additionalDataURL?.Value?.Url;
                    URLInfo = additionalDataURL?.Value?.Text;
                    if (additionalDataURL != null && additionalDataURL.Value != null)
                    {
                        if (!string.IsNullOrEmpty(URL))
                        {
                            IsExternalLinkVisible = true;
                        }
                    }

                    var contactData = SelectedItem.AdditionalData.Where(x => x.Type == (int)Models.Enums.AdditionalDataType.ContactDetails)?.FirstOrDefault();
                    ContactDetails = contactData?.Value;

                    var appointmentData = SelectedItem.AdditionalData.Where(x => x.Type == (int)Models.Enums.AdditionalDataType.Appointment).FirstOrDefault();
                    AppointmentDetails = appointmentData?.Value;
                    // When ContactDetails is null, each `?.` chain yields null and `== true` makes
                    // that term false, so a missing contact block never throws here.
                    ShowAdditionalAppointmentDetails = AppointmentDetails.IsNotNull()
                        && (AppointmentDetails.Subject.IsNotNullOrWhiteSpace()
                                || AppointmentDetails.ContactDetails?.Surname.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.ContactDetails?.Firstname.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.ContactDetails?.Text.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.ContactDetails?.EmailAddress.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.ContactDetails?.Number.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.ContactDetails?.AlternateNumber.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.Sender.IsNotNullOrWhiteSpace() == true
                                || AppointmentDetails.Text.IsNotNullOrWhiteSpace() == true);

                    // Whole hours of the appointment, formatted with "#". For example, 09:00 to
                    // 11:00 gives "2". A zero duration gives an empty string, and a missing
                    // appointment or date gives null.
                    AppointmentDuration = (AppointmentDetails?.EndDateUTC - AppointmentDetails?.StartDateUTC)?.TotalHours.ToString("#", CultureInfo.InvariantCulture);

                    // Finds the first entry whose type description is "information" in any letter
                    // case and shows its text.
                    AdditionalInformation = SelectedItem.AdditionalData.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information").FirstOrDefault()?.Value?.Text;

                }
                // In effect this runs for every status other than "open" in any case, so stored
                // responses are loaded for completed and other non-open tasks.
                if (SelectedItem.StatusDescription.ToLower() != "open" || SelectedItem.StatusDescription.ToLower() == "completed")
                {
                    await GetAppointmentDetails();
                }

                // The read receipt for the task is only added while a data connection is
                // available.
                if (IsDataConnectionEnabled())
                {
                    // Add task for read reciepts
                    await AddReadReceiptTasks(SelectedItem);
                }
            }
        }
        /// <summary>
        /// Fetches the task by id and, if found, converts it into SelectedItem. A null result
        /// leaves SelectedItem unchanged and still returns true; false means offline or an
        /// exception.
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

                UserTaskDetail taskDetail = null;
                await InvokeAsync(() => _taskService.GetTaskDetailsById(id, GetCurrentCancellationToken())
                        , (result) => { taskDetail = result; });

                if (taskDetail != null)
                {
                    SelectedItem = UserTaskDetail.ToTasks(taskDetail);
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }
        /// <summary>
        /// True only when the outcome document carries additional information with non-empty text.
        /// </summary>
        private bool IsDocInstructionVisible()
        {
            return SelectedItem != null && SelectedItem.OutcomeDocumentData != null && SelectedItem.OutcomeDocumentData.DocumentAdditionalInformation != null && !string.IsNullOrEmpty(SelectedItem.OutcomeDocumentData.DocumentAdditionalInformation.Text);
        }

        /// <summary>
        /// Prism passes these parameters to the page being navigated to, so adding ShouldRefresh
        /// here reaches that page.
        /// </summary>
        public override async void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            parameters.Add("ShouldRefresh", _isOperationPerformed);
        }

        /// <summary>
        /// Navigates back only for pages opened from a notification, and does nothing once the
        /// session has ended.
        /// </summary>
        private async Task Back()
        {
            try
            {
                if (App.IsSessionOut)
                    return;

                if (IsFromNotificationMessage)
                {
                    await Navigation.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        #endregion

    }
}
