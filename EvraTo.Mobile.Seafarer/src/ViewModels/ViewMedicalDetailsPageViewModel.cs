/*
 * Shows one task's appointment, taken from its first AdditionalData entry, and lets the user mark
 * the task attended (Completed) or reopen it. OnNavigatingTo reads the task from the SelectedItem
 * parameter, sets the Complete and Undo flags and sends a read receipt when a connection is
 * present. It then formats date, time, address and text from that entry, or fills NA placeholders
 * and shows an alert when there is no entry. Both commands send the new status through
 * UpdateTaskStatus, keep the reply in the shared status field and swap the flags on success.
 * OnNavigatedFrom passes on under Result whether any change succeeded.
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

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ViewMedicalDetailsPageViewModel : SeafarerBaseViewModel
    {
        #region [ Declearation]

        private string _textDescription;
        private string _appointmentDate;
        private string _address;
        /// <summary>
        /// Intermediate values only; the view binds to the AppointmentDate and Time strings built
        /// from them.
        /// </summary>
        private DateTime _startDate;
        private TimeSpan _hourTime;
        private string _time;
        /// <summary>
        /// False when the time reads exactly midnight or when there is no appointment entry.
        /// </summary>
        private bool _timeVisible;
        /// <summary>
        /// The task on display; both commands read its RecipientId, so they need OnNavigatingTo to
        /// have set it.
        /// </summary>
        private Tasks _viewMedicalDetails;
        DelegateCommand _markTaskOpenCommand;
        DelegateCommand _submitCommand;
        /// <summary>
        /// Last UpdateTaskStatus reply, written by the InvokeAsync callback and read straight
        /// after; shared by both commands.
        /// </summary>
        TaskStatusUpdateResponse status;
        readonly IPageDialogService _pageDialogService;
        readonly ISettingService _settingService;
        readonly IEventAggregator _eventAggregator;
        readonly IAppSettings _appSettings;
        readonly ITaskService _taskService;
        /// <summary>
        /// Set on any successful status change and never cleared, so completing and then reopening
        /// still reports true.
        /// </summary>
        bool _isOperationPerformed;
        bool _isMarkCompleteButtonVisible = false;
        bool _isMarkUndoButtonVisible = false;
        string _additionalInformation;
        #endregion

        #region [ Constructor ]
        public ViewMedicalDetailsPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISettingService setting, IAppSettings appSettings, ITaskService taskService)
            : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _taskService = taskService;
        }
        #endregion

        #region [ Properties ]
        public string TextDescription { get => _textDescription; set => SetProperty(ref _textDescription, value); }
        public string AppointmentDate { get => _appointmentDate; set => SetProperty(ref _appointmentDate, value); }
        public string Address { get => _address; set => SetProperty(ref _address, value); }
        public string Time { get => _time; set => SetProperty(ref _time, value); }

        public bool TimeVisible { get => _timeVisible; set => SetProperty(ref _timeVisible, value); }

        public Tasks ViewMedicalDetails { get => _viewMedicalDetails; set => SetProperty(ref _viewMedicalDetails, value); }

        public bool IsMarkCompleteButtonVisible { get => _isMarkCompleteButtonVisible; set => SetProperty(ref _isMarkCompleteButtonVisible, value); }

        public bool IsMarkUndoButtonVisible { get => _isMarkUndoButtonVisible; set => SetProperty(ref _isMarkUndoButtonVisible, value); }

        public string AdditionalInformation { get => _additionalInformation; set => SetProperty(ref _additionalInformation, value); }
        /// <summary>
        /// Built once; CanExecute is !Busy and is re-checked whenever Busy changes.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(async () => await MarkasAttended(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// No CanExecute, so it stays enabled while Busy is true.
        /// </summary>
        public DelegateCommand MarkTaskOpenCommand => _markTaskOpenCommand ?? (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));
        #endregion

        #region [ Overridden Methods]

        /// <summary>
        /// async void, so the caller does not wait; faults inside the try go to Exception.Error.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);
                List<string> translateList = new List<string>() { "AdditionalInformation", "MarkAsAttended","Complete","Uncheck"};
                SetSelectedLanguageByKey(translateList);

                if (parameters != null)
                {
                    if (parameters.ContainsKey("SelectedItem"))
                    {
                        ViewMedicalDetails = parameters["SelectedItem"] as Tasks;
                        // Example: marking allowed and status "Open" shows Complete only;
                        // "Completed" shows Undo only; any other status, or marking not allowed,
                        // hides both.
                        IsMarkCompleteButtonVisible = ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == TaskStatus.Open.ToString() ? true : false;
                        IsMarkUndoButtonVisible = ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == TaskStatus.Completed.ToString() ? true : false;
                        // Offline, the read receipt is skipped and false is used; the result is
                        // not read afterwards.
                        bool isReadReceiptSent = BaseViewModel.IsDataConnectionEnabled() ? await AddReadReceiptTasks(ViewMedicalDetails) : false;
                    }
                }

                // Runs whether or not a task arrived; if the task or its list is null, null > 0 is
                // false, so the NA branch and its alert run.
                if (ViewMedicalDetails?.AdditionalData?.Count > 0)
                {
                    // First entry whose TypeDescription is "information" in any letter case; null
                    // when there is none.
                    this.AdditionalInformation = ViewMedicalDetails?.AdditionalData?.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information").FirstOrDefault()?.Value?.Text;
                    // Date, time, address and text all come from entry [0], whatever its type;
                    // StartDateUTC is formatted as stored, with no time-zone conversion.
                    _startDate = ViewMedicalDetails.AdditionalData[0].Value.StartDateUTC;
                    // Full weekday, two-digit day, full month name and four-digit year, named in
                    // the current culture.
                    AppointmentDate = _startDate.ToString("dddd, dd MMMM yyyy");
                    _hourTime = _startDate.TimeOfDay;
                    // The colon must be escaped in a TimeSpan custom format; a start at 09:30
                    // gives "09:30".
                    Time = _hourTime.ToString(@"hh\:mm");
                    // A start at exactly midnight reads "00:00" and is treated as having no time,
                    // so the time is hidden.
                    TimeVisible = Time == "00:00" ? false : true;
                    // Null when the entry's Value or its ContactDetails is null.
                    Address = ViewMedicalDetails.AdditionalData[0].Value?.ContactDetails?.Address;
                    TextDescription = ViewMedicalDetails.AdditionalData[0].Value?.Text?.ToString();
                }
                else
                {
                    // TextDescription and AdditionalInformation are not reset here, so they keep
                    // any earlier values.
                    AppointmentDate = "NA";
                    Time = "NA";
                    TimeVisible = false;
                    Address = "NA";
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Error, Resources.SeafarerResources.InvalidAppointment, Resources.SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised around the error handling as around dialogs.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Hands the flag to the page navigated to next so it can tell whether a status change
            // succeeded.
            parameters.Add("Result", _isOperationPerformed);
        }
        #endregion

        #region [ Private Method ]
        /// <summary>
        /// The offline check returns before Busy and AllowNavigation change, so that early return
        /// leaves them untouched.
        /// </summary>
        async Task MarkasAttended()
        {
            try
            {
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Blocks navigation and disables SubmitCommand until the reset after the catch,
                // which runs on both success and exception.
                AllowNavigation = false;
                Busy = true;

                int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);


                // The lambda parameter named status hides the field, hence this.status.
                await InvokeAsync<TaskStatusUpdateResponse>(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), ViewMedicalDetails.RecipientId, TaskStatusVal), (status) => this.status = status, null, true, false);
                // Success offers Undo in place of Complete; failure shows the server's
                // ErrorMessage and leaves the buttons unchanged.
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = false;
                    IsMarkUndoButtonVisible = true;
                    _isOperationPerformed = true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Error, status.ErrorMessage, Resources.SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }
        /// <summary>
        /// Mirror of MarkasAttended: sends Open and, on success, shows Complete again and hides
        /// Undo.
        /// </summary>
        async Task MarkTaskOpen()
        {
            try
            {
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                AllowNavigation = false;
                Busy = true;

                int TaskStatusVal = Convert.ToInt32(TaskStatus.Open);

                await InvokeAsync<TaskStatusUpdateResponse>(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), ViewMedicalDetails.RecipientId, TaskStatusVal), (result) => this.status = result, null, true, false);
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = true;
                    IsMarkUndoButtonVisible = false;
                    _isOperationPerformed = true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Error, status.ErrorMessage, Resources.SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

            // Reached after success, failure or a caught exception, but not after the offline
            // return.
            AllowNavigation = true;
            Busy = false;
        }
        #endregion
    }
}
