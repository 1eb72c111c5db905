/*
 * A view model for a page showing one task, which is either an appointment (a date to enter) or an
 * information request (text to enter). OnNavigatingTo reads the selected task and the task type
 * from the navigation parameters. It sets which inputs and buttons are visible, records a read
 * receipt when online, and loads previously submitted content unless the task is still open.
 * MarkasCompleted checks the date or text, posts it, then sets the task status to Completed;
 * MarkTaskOpen sets the status back to Open. Both share ViewMedicalDetails, _isAppointmentOrInfo
 * and status. _isOperationPerformed is handed back as "Result" when leaving the page.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using static EvraTo.Mobile.Seafarer.Utility.CrossLocalization;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AppointmentPageViewModel : SeafarerBaseViewModel
    {
        #region Private Variables
        private string _date;
        private string _info;
        private bool _isEnable;
        private Tasks _viewMedicalDetails;
        /// <summary>
        /// Holds the result of the most recent UpdateTaskStatus call from either command, so it can
        /// still hold an earlier call's result.
        /// </summary>
        private TaskStatusUpdateResponse status;
        private Content _appointmentResponse;
        /// <summary>
        /// Set once a status change has been attempted; OnNavigatedFrom passes it back so the
        /// previous page knows whether to refresh.
        /// </summary>
        private bool _isOperationPerformed;
        private bool _isMarkCompleteButtonVisible;
        private bool _isMarkUndoButtonVisible;
        /// <summary>
        /// Backs IsMarkLayoutVisible, not a property of its own name.
        /// </summary>
        private bool _isMarkUndoLayoutVisible;
        private bool _isInfoEditorVisible;
        private bool _isDateEntryVisible;
        /// <summary>
        /// The TaskType navigation parameter; every mode check compares it against
        /// SeafarerResources.Appointment or SeafarerResources.Information, and any other value
        /// selects neither branch.
        /// </summary>
        private string _isAppointmentOrInfo;
        private string _additionalInformation;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly ITaskService _taskService;
        private readonly IPageDialogService _pageDialogService;
        private DelegateCommand _markAsCompleteCommand;
        private DelegateCommand _markTaskOpenCommand;
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the services; no loading happens until OnNavigatingTo.
        /// </summary>
        public AppointmentPageViewModel(Services.Services.ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting,
           IAppSettings appSettings, ITaskService taskService) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _taskService = taskService;
        }
        #endregion

        #region Public Properties
        public Tasks ViewMedicalDetails
        {
            get => _viewMedicalDetails;
            set => SetProperty(ref _viewMedicalDetails, value);
        }

        public bool IsMarkCompleteButtonVisible
        {
            get => _isMarkCompleteButtonVisible;
            set => SetProperty(ref _isMarkCompleteButtonVisible, value);
        }
        public bool IsMarkUndoButtonVisible
        {
            get => _isMarkUndoButtonVisible;
            set => SetProperty(ref _isMarkUndoButtonVisible, value);
        }
        public bool IsMarkLayoutVisible
        {
            get => _isMarkUndoLayoutVisible;
            set => SetProperty(ref _isMarkUndoLayoutVisible, value);
        }

        public string Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }
        public string Information
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }
        public bool IsEnable
        {
            get => _isEnable;
            set => SetProperty(ref _isEnable, value);
        }
        public bool IsInfoEditorVisible
        {
            get => _isInfoEditorVisible;
            set => SetProperty(ref _isInfoEditorVisible, value);
        }
        public bool IsDateEntryVisible
        {
            get => _isDateEntryVisible;
            set => SetProperty(ref _isDateEntryVisible, value);
        }
        public string AdditionalInformation
        {
            get => _additionalInformation;
            set => SetProperty(ref _additionalInformation, value);
        }
        #endregion

        #region Command 
        /// <summary>
        /// CanExecute is !Busy, and ObservesProperty re-evaluates it whenever Busy changes, so the
        /// button is disabled while any load or update is running.
        /// </summary>
        public DelegateCommand MarkTaskCompleteCommand =>
            _markAsCompleteCommand ?? (_markAsCompleteCommand = new DelegateCommand(async () => await MarkasCompleted(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Has no CanExecute, so unlike MarkTaskCompleteCommand it stays executable while Busy is
        /// true.
        /// </summary>
        public DelegateCommand MarkTaskOpenCommand =>
            _markTaskOpenCommand ?? (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));
        #endregion

        #region Overrides
        /// <summary>
        /// Prism does not await this async void method, so the work after the first await finishes
        /// after navigation has moved on. Every exception must therefore be caught here, because
        /// none can reach a caller.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                var WORDS = new List<string>()
                {
                    "ToBeCompleted",
                    "AdditionalInformation",
                    "MarkComplete",
                    "Complete",
                    "Uncheck",
                    "Error",
                    "AppointmentFutureDate",
                    "ButtonOk",
                    "AppointmentValidDate",
                    "Information",
                    "AppointmentInfo",
                    "SpecialCharacterErrorMsg",
                };
                // Loads the localized strings for these keys; the dialogs in this class later read
                // them through GetDynamicStringByKey.
                SetSelectedLanguageByKey(WORDS);
                Busy = true;
                #region FlagForNoRequestOnLanguageSwitch
                IsFromSamePage = false;
                #endregion
                base.OnNavigatingTo(parameters);
                if (parameters != null)
                {
                    if (parameters.ContainsKey("SelectedItem"))
                    {
                        // Later steps dereference ViewMedicalDetails without a null check, so a
                        // missing or non-Tasks SelectedItem ends in the catch block below.
                        ViewMedicalDetails = parameters["SelectedItem"] as Tasks;
                        // The task can be completed from this page only when the user is allowed
                        // to complete it and its status is exactly "Open".
                        IsMarkCompleteButtonVisible = (ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == "Open") ? true : false;
                        // Takes the text of the first AdditionalData entry whose TypeDescription
                        // equals "information" in any letter case, or null when there is none.
                        AdditionalInformation = ViewMedicalDetails?.AdditionalData?.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information").FirstOrDefault()?.Value?.Text;
                        // Inputs are editable exactly when the complete button is shown.
                        IsEnable = IsMarkCompleteButtonVisible ? true : false;
                        if (IsDataConnectionEnabled())
                        {
                            // Only sent when online; the result of recording the read receipt
                            // becomes the new IsFromSamePage value.
                            IsFromSamePage = await AddReadReceiptTasks(ViewMedicalDetails);
                        }
                    }
                    if (parameters.ContainsKey("TaskType"))
                    {
                        _isAppointmentOrInfo = parameters["TaskType"] as string;
                    }
                    // Appointment mode shows the date entry and hides the text editor.
                    if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Appointment)
                    {
                        IsInfoEditorVisible = false;
                        IsDateEntryVisible = true;
                    }
                    // Information mode shows the text editor, and it offers undo only for a
                    // user-completable task whose status is exactly "Completed".
                    if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Information)
                    {
                        IsInfoEditorVisible = true;
                        IsDateEntryVisible = false;
                        IsMarkUndoButtonVisible = (ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == "Completed") ? true : false;
                    }
                    #region Active Connection Check
                    // Only warns; the load below still runs and returns at once because there is
                    // no connection.
                    if (ViewMedicalDetails.StatusDescription.ToLower() == "completed")
                    {
                        if (!IsDataConnectionEnabled())
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                            IsPopUpDisplayed = false;
                        }
                    }
                    #endregion
                    // Loads earlier submitted content for any status other than "open", compared
                    // case-insensitively.
                    if (ViewMedicalDetails.StatusDescription.ToLower() != "open" || ViewMedicalDetails.StatusDescription.ToLower() == "completed") await GetAppointmentDetails();
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            //Used For Refresh the tasks when retunrning back to the page from Single task page.
            base.OnNavigatedFrom(parameters);
            // Gives the page being returned to a flag telling it whether to reload its task list.
            parameters.Add("Result", _isOperationPerformed);
        }
        #endregion

        #region Task Actions
        /// <summary>
        /// Fetches the task's stored responses and shows the text of the last one as the date or
        /// the information.
        /// </summary>
        private async Task GetAppointmentDetails()
        {
            try
            {
                // Returns before touching AllowNavigation and Busy, so the caller's own reset of
                // Busy is what clears it.
                if (!IsDataConnectionEnabled())
                    return;
                AllowNavigation = false;
                Busy = true;
                _appointmentResponse = new Content();
                List<AppointmentResponse> appointmentDetails = null;
                // InvokeAsync hands the service result to the callback, which is the only place
                // appointmentDetails is assigned.
                await InvokeAsync(() => _taskService.GetInformation(GetCurrentCancellationToken(), ViewMedicalDetails.Id), (res) =>
                {
                    appointmentDetails = res;
                });
                if (appointmentDetails != null)
                {
                    // The last entry is taken as the current one, so with 3 entries index 2 is
                    // used. With an empty list the index is -1, and the exception is logged by the
                    // catch below.
                    int Count = appointmentDetails.Count;
                    if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Appointment)
                    {
                        Date = appointmentDetails[Count - 1].Content.Text;
                        IsMarkUndoButtonVisible = false;
                        IsMarkLayoutVisible = true;
                    }
                    if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Information)
                    {
                        Information = appointmentDetails[Count - 1].Content.Text;
                        // In Information mode this always shows undo after a load, replacing the
                        // value OnNavigatingTo computed from the status.
                        IsMarkUndoButtonVisible = true;
                        IsMarkLayoutVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex);
            }
            // Placed after the try/catch rather than in a finally, so it runs after success or a
            // caught error but not after the early return above.
            AllowNavigation = true;
            Busy = false;
        }

        /// <summary>
        /// Validates the entered date or text, posts it as the task's content, and on success sets
        /// the status to Completed; each failed check shows a dialog and stops before any request.
        /// </summary>
        private async Task MarkasCompleted()
        {
            try
            {
                // Returns before AllowNavigation or Busy are changed, so nothing needs resetting.
                if (App.IsSessionOut)
                    return;
                #region Active Connection Check
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                #endregion
                if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Appointment)
                {
                    string Error = "";
                    // Day comes first and month second; each part may have one or two digits, and
                    // the year may have four or two. For example "5/3/24" matches "d/M/yy" and
                    // parses as 5 March 2024.
                    string[] formats = new string[] { "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
                    // The invariant culture is used, so the "/" in these formats matches a literal
                    // slash whatever the device's date separator, and input using a different
                    // separator fails to parse.
                    if (!string.IsNullOrEmpty(Date) && DateTime.TryParseExact(Date, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewNextDate))
                    {
                        // The comparison is strict and the parsed value has no time part, so
                        // today's date is accepted and only earlier days are rejected.
                        if (NewNextDate < DateTime.Today)
                        {
                            Error = SeafarerResources.ValidIssueDate;
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("AppointmentFutureDate"), GetDynamicStringByKey("ButtonOk"));
                            IsPopUpDisplayed = false;
                            return;
                        }
                        else
                        {
                            // Normalizes the accepted input so that "5/3/24" is posted as
                            // "05/03/2024".
                            Date = NewNextDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        Error = SeafarerResources.ValidIssueDate;
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("AppointmentValidDate"), GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Information)
                {
                    if (string.IsNullOrEmpty(Information))
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Information"), GetDynamicStringByKey("AppointmentInfo"), GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                        return;
                    }
                    else
                    {
                        // A true result here rejects the text with the special-character message.
                        if (IsEntryTextValid(Information))
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("SpecialCharacterErrorMsg"), GetDynamicStringByKey("ButtonOk"));
                            IsPopUpDisplayed = false;
                            return;
                        }
                    }
                }

                AllowNavigation = false;
                Busy = true;
                _appointmentResponse = new Content();
                // The content is posted against both the task id and the recipient id, while the
                // status update below uses only the recipient id.
                AppointmentResponse AppointmentDetails = new AppointmentResponse
                {
                    TaskId = ViewMedicalDetails.Id,
                    RecipientId = ViewMedicalDetails.RecipientId,
                };
                if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Appointment) _appointmentResponse.Text = Date;
                if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Information) _appointmentResponse.Text = Information;
                AppointmentDetails.Content = _appointmentResponse;
                var id = string.Empty;
                await InvokeAsync(() => _taskService.PostInformation(GetCurrentCancellationToken(), AppointmentDetails), (res) =>
                  {
                      id = res;
                  });
                // A non-empty id from PostInformation means the content was stored; only then is
                // the status changed to Completed.
                if (!string.IsNullOrEmpty(id))
                {

                    // The Completed enum value is sent to the service as its integer value.
                    var TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                    await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), ViewMedicalDetails.RecipientId, TaskStatusVal), (res) => status = res);
                    if (status.OperationSuccess)
                    {
                        IsMarkCompleteButtonVisible = false;
                        if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Appointment)
                        {
                            IsMarkUndoButtonVisible = false;
                            IsMarkLayoutVisible = true;
                        }
                        if (!string.IsNullOrEmpty(_isAppointmentOrInfo) && _isAppointmentOrInfo == SeafarerResources.Information)
                        {
                            IsMarkUndoButtonVisible = true;
                            IsMarkLayoutVisible = false;
                        }
                        // The complete button was just hidden, so IsEnable always ends false on
                        // this path.
                        if (IsMarkCompleteButtonVisible) IsEnable = true;
                        else IsEnable = false;
                    }
                    else
                    {
                        //Show error here.
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), status.ErrorMessage, GetDynamicStringByKey("ButtonOk"));
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    // When posting failed, status may still hold an earlier call's result or be
                    // null; in that case the generic try-again text is shown.
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), status?.ErrorMessage ?? SeafarerResources.TryAgain, GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                }
                // Reached after any attempt that passed validation, whether it succeeded or
                // failed, so the previous page refreshes in both cases.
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
        /// Reopens a completed task by setting its status to Open. It does not repost content and
        /// does not change IsMarkLayoutVisible.
        /// </summary>
        private async Task MarkTaskOpen()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                #region Active Connection Check
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                #endregion
                AllowNavigation = false;
                Busy = true;
                // The Open enum value is sent to the service as its integer value.
                var TaskStatusVal = Convert.ToInt32(TaskStatus.Open);
                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), ViewMedicalDetails.RecipientId, TaskStatusVal), (result) => status = result);
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = true;
                    IsMarkUndoButtonVisible = false;
                    // Unlike MarkasCompleted, this flag is set only when the status change
                    // succeeds.
                    _isOperationPerformed = true;
                    // The complete button was just shown, so IsEnable always ends true on this
                    // path and the inputs become editable again.
                    if (IsMarkCompleteButtonVisible) IsEnable = true;
                    else IsEnable = false;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), status.ErrorMessage, GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // As in the other actions, these resets run after success or a caught exception, but
            // not after the early returns.
            AllowNavigation = true;
            Busy = false;
        }
        #endregion
    }
}
