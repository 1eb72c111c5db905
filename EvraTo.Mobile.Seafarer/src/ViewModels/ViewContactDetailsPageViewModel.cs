/*
 * Shows one task's contact entry and lets the user switch the task between Completed and Open.
 * OnNavigatingTo fills the view from navigation parameters, or first from a task found through a
 * notification. It then decides which of the two buttons shows and sends a read receipt. Both
 * commands call UpdateTaskStatus with the task's RecipientId, keep the reply in the shared status
 * field and swap the button flags on success. OnNavigatedFrom then reports under the Result key
 * whether any update succeeded.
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
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ViewContactDetailsPageViewModel : SeafarerBaseViewModel
    {
        #region [ Declearation]

        /// <summary>
        /// The task on display; both commands read its RecipientId, so they rely on OnNavigatingTo
        /// having set it first.
        /// </summary>
        private Tasks _viewMedicalDetails;
        private TaskAdditionalDataValue _contactDetails;
        DelegateCommand _markTaskOpenCommand;
        DelegateCommand _submitCommand;
        /// <summary>
        /// Last reply from UpdateTaskStatus, written by the InvokeAsync callback and read straight
        /// after by whichever command ran; both commands share this one field.
        /// </summary>
        TaskStatusUpdateResponse status;
        readonly IPageDialogService _pageDialogService;
        readonly ISettingService _settingService;
        readonly IEventAggregator _eventAggregator;
        readonly IAppSettings _appSettings;
        readonly ITaskService _taskService;
        /// <summary>
        /// Set on any successful status change and never cleared, so completing and then undoing
        /// still reports true through OnNavigatedFrom.
        /// </summary>
        bool _isOperationPerformed;
        /// <summary>
        /// Set together with the Undo flag so at most one is true: Complete shows for an Open task,
        /// Undo for a Completed one, and neither when the user may not mark the task.
        /// </summary>
        bool _isMarkCompleteButtonVisible = false;
        bool _isMarkUndoButtonVisible = false;
        string _additionalInformation;
        #endregion

        #region [ Constructor ]
        public ViewContactDetailsPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator,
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

        public Tasks ViewMedicalDetails { get => _viewMedicalDetails; set => SetProperty(ref _viewMedicalDetails, value); }

        public TaskAdditionalDataValue ContactDetails { get => _contactDetails; set => SetProperty(ref _contactDetails, value); }

        public bool IsMarkCompleteButtonVisible { get => _isMarkCompleteButtonVisible; set => SetProperty(ref _isMarkCompleteButtonVisible, value); }

        public bool IsMarkUndoButtonVisible { get => _isMarkUndoButtonVisible; set => SetProperty(ref _isMarkUndoButtonVisible, value); }

        public string AdditionalInformation { get => _additionalInformation; set => SetProperty(ref _additionalInformation, value); }
        /// <summary>
        /// Built once on first read; CanExecute is !Busy and is re-checked whenever Busy changes,
        /// so the button is disabled while an update runs.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(async () => await MarkasAttended(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Has no CanExecute, so unlike SubmitCommand it stays enabled while Busy is true.
        /// </summary>
        public DelegateCommand MarkTaskOpenCommand => _markTaskOpenCommand ?? (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));
        #endregion

        #region [ Overridden Methods]

        /// <summary>
        /// async void, so the caller does not wait; faults inside the try go to Exception.Error
        /// instead of being thrown.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                base.OnNavigatingTo(parameters);

                // Keys whose text is set for the selected language.
                List<string> translateList = new List<string>() { "ToBeCompleted", "ContactDetailsTitle", "SurnameTitle", "FirstName", "Email", "Address", "NumberTitle",
            "AdditionalInformation", "MarkAsComplete","Complete","Uncheck"};

                SetSelectedLanguageByKey(translateList);

                if (parameters != null)
                {
                    // A notification hands on the task's id: the task and its contact entry.
                    if (await GetNotifiedTask(parameters) is Tasks task)
                    {
                        // Stored under the same keys a normal navigation uses, so the branch below
                        // handles both paths; ContactDetails is the Value of the first entry whose
                        // Type equals the ContactDetails enum value, or null if there is none.
                        parameters.Add("SelectedItem", task);
                        parameters.Add("ContactDetails", task.AdditionalData?.FirstOrDefault(x => x.Type == (int)Models.Enums.AdditionalDataType.ContactDetails)?.Value);
                    }
                    if (parameters.ContainsKey("SelectedItem"))
                    {
                        ViewMedicalDetails = parameters["SelectedItem"] as Tasks;
                        ContactDetails = parameters["ContactDetails"] as TaskAdditionalDataValue;
                        // First AdditionalData entry whose TypeDescription is "information" in any
                        // letter case; null when there is none or the list is null.
                        this.AdditionalInformation = ViewMedicalDetails?.AdditionalData?.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information").FirstOrDefault()?.Value?.Text;
                        // Example: marking allowed and StatusDescription "Open" shows Complete and
                        // hides Undo; "Completed" does the reverse; any other status, or marking
                        // not allowed, hides both.
                        IsMarkCompleteButtonVisible = ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == TaskStatus.Open.ToString() ? true : false;
                        IsMarkUndoButtonVisible = ViewMedicalDetails.CanTaskBeMarkedAsCompletedByUser && ViewMedicalDetails.StatusDescription == TaskStatus.Completed.ToString() ? true : false;
                        bool isReadReceiptSent = await AddReadReceiptTasks(ViewMedicalDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                Exception.Error(this.GetType().Name, ex, true);
            }
        }
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Adds the flag so the page navigated to next can tell whether a status change
            // succeeded.
            parameters.Add("Result", _isOperationPerformed);
        }
        #endregion

        #region [ Private Method ]
        /// <summary>
        /// The offline check returns before Busy and AllowNavigation are touched, so that early
        /// return leaves both as they were.
        /// </summary>
        async Task MarkasAttended()
        {
            try
            {
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                // Blocks navigation and disables SubmitCommand until the reset after the catch,
                // which runs on both the success and the exception path.
                AllowNavigation = false;
                Busy = true;

                int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);


                // The lambda parameter named status hides the field, so the field is written
                // through this.status.
                await InvokeAsync<TaskStatusUpdateResponse>(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), ViewMedicalDetails.RecipientId, TaskStatusVal), (status) => this.status = status, null, true, false);
                // Success swaps the buttons so Undo is offered; failure shows the server's
                // ErrorMessage and leaves the buttons as they were.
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
                // IsPopUpDisplayed is raised around the error handling in the same way as around
                // the dialogs.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }
        /// <summary>
        /// Mirror of MarkasAttended: sends Open and, on success, shows Complete again and hides
        /// Undo, with the same offline guard, busy handling and failure dialog.
        /// </summary>
        async Task MarkTaskOpen()
        {
            try
            {
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(Resources.SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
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
            AllowNavigation = true;
            Busy = false;
        }
        #endregion
    }
}
