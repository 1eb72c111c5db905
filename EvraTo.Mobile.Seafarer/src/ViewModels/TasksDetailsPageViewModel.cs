/*
 * Shows one task's details and lets the user mark it completed or open again, upload a document,
 * or follow its external link. OnNavigatingTo takes the task from the navigation parameters or
 * from a notification. It then derives which buttons and sections are visible from the task's
 * status, response type and additional data, and sends a read receipt when online. The status
 * commands call the task service with the task's RecipientId and swap the two button flags on
 * success. Any successful status change is remembered and handed back as ShouldRefresh when the
 * page is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class TasksDetailsPageViewModel : SeafarerBaseViewModel
    {
        private Models.Tasks _selectedItem;
        private DelegateCommand _markTaskCompleteCommand;
        private DelegateCommand _markTaskOpenCommand;
        private DelegateCommand _externalLinkCommand;
        private DelegateCommand _docUploadCommand;
        private readonly ITaskService _taskService;
        /// <summary>
        /// Last response from UpdateTaskStatus, shared by both status commands; it is written only
        /// by the InvokeAsync callback.
        /// </summary>
        private TaskStatusUpdateResponse status;
        private readonly IPageDialogService _dialogService;
        private bool _isMarkCompleteButtonVisible;
        private bool _isMarkUndoButtonVisible;
        private bool _isDocumentNameVisible;
        private bool _isDocUploadButtonVisible;
        private bool _isUrlVisible;
        /// <summary>
        /// Set once any status update succeeds and never reset, so completing a task and then
        /// undoing it still reports ShouldRefresh as true.
        /// </summary>
        private bool _isOperationPerformed;
        private string _url;
        private string _additionalInformation;
        private bool _IsDocumentInstructionVisible;

        public TasksDetailsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ITaskService taskService, IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _taskService = taskService;
            _dialogService = pageDialogService;
        }
        public Models.Tasks SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value, () => SelectedItem); }
        }

        public bool IsMarkCompleteButtonVisible
        {
            get { return _isMarkCompleteButtonVisible; }
            set { SetProperty(ref _isMarkCompleteButtonVisible, value, () => IsMarkCompleteButtonVisible); }
        }

        public bool IsMarkUndoButtonVisible
        {
            get { return _isMarkUndoButtonVisible; }
            set { SetProperty(ref _isMarkUndoButtonVisible, value, () => IsMarkUndoButtonVisible); }
        }

        public bool IsDocumentNameVisible
        {
            get { return _isDocumentNameVisible; }
            set { SetProperty(ref _isDocumentNameVisible, value, () => IsDocumentNameVisible); }
        }

        public bool IsDocUploadButtonVisible
        {
            get { return _isDocUploadButtonVisible; }
            set { SetProperty(ref _isDocUploadButtonVisible, value, () => IsDocUploadButtonVisible); }
        }

        public bool IsExternalLinkVisible
        {
            get { return _isUrlVisible; }
            set { SetProperty(ref _isUrlVisible, value, () => IsExternalLinkVisible); }
        }

        public bool IsDocumentInstructionVisible
        {
            get { return _IsDocumentInstructionVisible; }
            set { SetProperty(ref _IsDocumentInstructionVisible, value, () => IsDocumentInstructionVisible); }
        }

        public string URL
        {
            get { return _url; }
            set { SetProperty(ref _url, value, () => URL); }
        }

        public string AdditionalInformation
        {
            get { return _additionalInformation; }
            set { SetProperty(ref _additionalInformation, value, () => AdditionalInformation); }
        }

        public ITaskService TaskService => _taskService;


        /// <summary>
        /// Each command is built on first read and reused afterwards.
        /// </summary>
        public DelegateCommand MarkTaskCompleteCommand => _markTaskCompleteCommand ??
                                                           (_markTaskCompleteCommand = new DelegateCommand(async () => await MarkTaskComplete()));

        public DelegateCommand MarkTaskOpenCommand => _markTaskOpenCommand ??
                                                      (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));

        public DelegateCommand ExternalLinkOpenCommand => _externalLinkCommand ??
                                                       (_externalLinkCommand = new DelegateCommand(async () => await OpenExternalLink()));

        public DelegateCommand DocUploadCommand => _docUploadCommand ??
                                                   (_docUploadCommand = new DelegateCommand(async () => await OpenDocUpload()));


        /// <summary>
        /// When offline, the method returns before AllowNavigation is cleared, so navigation stays
        /// allowed. Otherwise navigation is blocked while the request runs and restored after the
        /// try, whether the update succeeded, failed or threw.
        /// </summary>
        private async Task MarkTaskComplete()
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

                // The enum value is sent as an int, the same form OnNavigatingTo uses when it
                // compares Status against this enum.
                int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);

                Busy = true;
                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal),
                                                                                       result => status = result);
                // On success the complete button hides and the undo button shows. On failure the
                // service's ErrorMessage is shown and both flags keep their values.
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = false;
                    IsMarkUndoButtonVisible = true;
                    _isOperationPerformed = true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                // Busy is cleared here and again after the catch, so it also drops when an
                // exception skips this line.
                Busy = false;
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
        /// Mirrors MarkTaskComplete: it sends the Open status and, on success, swaps the buttons
        /// back, showing complete and hiding undo.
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

                int TaskStatusVal = Convert.ToInt32(TaskStatus.Open);

                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal),
                                                                                           result => status = result);
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = true;
                    IsMarkUndoButtonVisible = false;
                    _isOperationPerformed = true;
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
        /// The link is read from the first AdditionalData entry, the same entry OnNavigatingTo uses
        /// for URL; an empty list or a null Value throws, and the catch logs it.
        /// </summary>
        private async Task OpenExternalLink()
        {
            try
            {
                string url = SelectedItem.AdditionalData[0].Value.Url.ToString();

                if ((Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
                       Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                       && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Device.OpenUri(uri);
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
        /// Does nothing while App.IsSessionOut is set. Otherwise, when online, it opens
        /// DocUploadMetaDataPage with the task under TaskDetail and this page's name under
        /// PageName.
        /// </summary>
        private async Task OpenDocUpload()
        {
            try
            {
                if (!App.IsSessionOut)
                {
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                        IsPopUpDisplayed = false;
                        return;
                    }

                    NavigationParameters navParam = new NavigationParameters();
                    navParam.Add("TaskDetail", SelectedItem);
                    navParam.Add("PageName", "TasksDetailsPage");
                    await Navigation.NavigateAsync("DocUploadMetaDataPage", navParam);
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
        /// Runs before the page appears. The visibility flags for the document name, upload button,
        /// instruction and external link are only ever set to true here, never back to false.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            var readReceiptResult = false;
            base.OnNavigatingTo(parameters);
            // Keys of the view's labels, passed to the base class to be set for the selected
            // language.
            var keys = new List<string> { "ToBeCompleted", "DocName", "ExternalLinks", "DocumentInstruction", "AdditionalInformation", "MarkComplete", "AddDocument", "Complete", "Uncheck" };
            SetSelectedLanguageByKey(keys);
            // A notification hands on the task's id.
            if (await GetNotifiedTask(parameters) is Models.Tasks task)
            {
                // Stored under SelectedItem so a task from a notification takes the same path as
                // one passed in by the caller.
                parameters.Add("SelectedItem", task);
            }
            if (parameters.ContainsKey("SelectedItem"))
            {
                SelectedItem = parameters.GetValue<Models.Tasks>("SelectedItem");
                if (IsDocInstructionVisible())
                {
                    IsDocumentInstructionVisible = true;
                }
                // The complete button shows only for user-completable tasks whose
                // StatusDescription is Open. The undo button needs Completed and a response type
                // other than Document.
                IsMarkCompleteButtonVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Open" ? true : false;
                IsMarkUndoButtonVisible = SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.StatusDescription == "Completed" && SelectedItem.ResponseDataTypeName != "Document" ? true : false;

                // Document tasks never show complete or undo. For example, a user-completable
                // Document task with status Completed gets both buttons hidden and its document
                // name shown if one exists. It gets no upload button, which appears only while the
                // status is Open.
                if (SelectedItem.CanTaskBeMarkedAsCompletedByUser && SelectedItem.ResponseDataTypeName == "Document" && (SelectedItem.Status == (int)TaskStatus.Open || SelectedItem.Status == (int)TaskStatus.Completed))
                {
                    IsMarkCompleteButtonVisible = false;
                    IsMarkUndoButtonVisible = false;
                    if (SelectedItem.OutcomeDocumentData != null && !string.IsNullOrWhiteSpace(SelectedItem.OutcomeDocumentData.DocumentName))
                    {
                        IsDocumentNameVisible = true;
                    }
                    if (SelectedItem.Status == (int)TaskStatus.Open)
                        IsDocUploadButtonVisible = true;

                }
                // URL comes from the first entry only. AdditionalInformation is the Text of the
                // first entry whose TypeDescription, lower-cased, equals information, or null when
                // no entry matches.
                if (SelectedItem?.AdditionalData!=null && SelectedItem.AdditionalData.Count>0)
                {
                    URL = SelectedItem.AdditionalData[0]?.Value?.Url;
                    if (SelectedItem.AdditionalData[0] != null && SelectedItem.AdditionalData[0].Value != null && !string.IsNullOrEmpty(URL))
                            IsExternalLinkVisible = true;
                    AdditionalInformation = SelectedItem.AdditionalData.Where(e => !string.IsNullOrWhiteSpace(e.TypeDescription) && e.TypeDescription?.ToLower() == "information").FirstOrDefault()?.Value?.Text;
                }

                // The read receipt is skipped without any alert when there is no connection.
                if(IsDataConnectionEnabled())
                    readReceiptResult = await AddReadReceiptTasks(SelectedItem);
            }

        }
        /// <summary>
        /// True only when the document data, its additional information and that information's Text
        /// are all present and non-empty.
        /// </summary>
        private bool IsDocInstructionVisible()
        {
            return SelectedItem != null 
                    && SelectedItem.OutcomeDocumentData!=null
                    && SelectedItem.OutcomeDocumentData.DocumentAdditionalInformation!=null
                    && !string.IsNullOrEmpty(SelectedItem.OutcomeDocumentData.DocumentAdditionalInformation.Text);
        }
        /// <summary>
        /// Adds ShouldRefresh to the parameters handed on when leaving, carrying whether any status
        /// change succeeded on this page.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            parameters.Add("ShouldRefresh", _isOperationPerformed);
        }



    }
}
