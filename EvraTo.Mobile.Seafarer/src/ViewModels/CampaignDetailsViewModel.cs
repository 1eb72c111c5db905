/*
 * Shows one campaign task. It takes the task and campaign from navigation parameters, or looks the
 * campaign up by task id when arriving from a notification. It then fetches the campaign's CMS
 * JSON and turns it into an HTML page for a web view. MarkTaskOpen and MarkTaskComplete send a
 * status update for SelectedItem.RecipientId and flip the two button-visibility flags, and
 * completing also re-renders the page. RenderPage reads CampaignDetail, SelectedItem and
 * IsMarkCompleteButtonVisible, so those must be set before it runs, and every server call here
 * goes through the base InvokeAsync with a result callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using DLToolkit.Forms.Controls;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using Prism.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CampaignDetailsViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        readonly ITaskService _taskService;
        private Tasks _selectedItem;
        private WebViewSource htmlSource;
        private TaskCampaignData campaignDetail;
        /// <summary>
        /// Holds the response of the most recent status update. Both mark methods assign it through
        /// the InvokeAsync result callback and read OperationSuccess right after the call.
        /// </summary>
        private TaskStatusUpdateResponse status;
        private DelegateCommand _markTaskCompleteCommand;
        private bool _isMarkCompleteButtonVisible;
        private bool _isMarkUndoButtonVisible;
        private bool _isOperationPerformed;
        private DelegateCommand _markTaskOpenCommand;
        private bool IsFromNotificationMessage;
        public bool IsMarkCompleteButtonVisible
        {
            get => _isMarkCompleteButtonVisible;
            set
            {
                SetProperty(ref _isMarkCompleteButtonVisible, value);
            }
        }
        public bool IsMarkUndoButtonVisible
        {
            get => _isMarkUndoButtonVisible;
            set
            {
                SetProperty(ref _isMarkUndoButtonVisible, value);
            }
        }

        public Models.Tasks SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }
        public TaskCampaignData CampaignDetail
        {
            get => campaignDetail;
            set => SetProperty(ref campaignDetail, value);
        }
        public WebViewSource HtmlSource
        {
            get => htmlSource;
            set => SetProperty(ref htmlSource, value);
        }

        /// <summary>
        /// Both commands are built on first read and then reused, so bindings keep one instance.
        /// The async lambdas start the work without blocking the caller.
        /// </summary>
        public DelegateCommand MarkTaskOpenCommand => _markTaskOpenCommand ?? (_markTaskOpenCommand = new DelegateCommand(async () => await MarkTaskOpen()));
        public DelegateCommand MarkTaskCompleteCommand => _markTaskCompleteCommand ?? (_markTaskCompleteCommand = new DelegateCommand(async () => await MarkTaskComplete()));
        /// <summary>
        /// Raw CMS JSON from the last GetCampaignTasks call. MarkTaskComplete re-renders from it
        /// instead of fetching again when it is not blank.
        /// </summary>
        public string CampaignCMS { get; private set; }
        public CampaignDetailsViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator, ITaskService taskService, IPageDialogService pageDialogService)
        : base(exService, securityService, navigationService, eventAggregator)
        {
            _taskService = taskService;
            _dialogService = pageDialogService;
        }

        /// <summary>
        /// This is async void because it overrides a navigation hook, so the awaited network work
        /// finishes after navigation has already moved on. Two paths can run. A SelectedItem
        /// parameter records a read receipt and loads the content. A notification message with an
        /// Id first resolves CampaignDetail from the task id and then loads the content. If both
        /// sets of parameters are present, both paths run in that order.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {            
            bool readReceiptResult = false;            
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string>() { "Campaign" };
            SetSelectedLanguageByKey(keys);

            if (parameters.ContainsKey("IsFromNotificationMessage"))
            {
                IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
            }

            if (parameters.ContainsKey("SelectedItem"))
            {
                SelectedItem = (Tasks)parameters.GetValue<Tasks>("SelectedItem");
                // Only the exact description "Open" shows Mark Complete. Any other value,
                // including null, shows Undo instead, so exactly one of the two buttons is
                // visible.
                IsMarkCompleteButtonVisible = SelectedItem.StatusDescription == "Open";
                IsMarkUndoButtonVisible = !IsMarkCompleteButtonVisible;
            }
            if (parameters.ContainsKey(CommonStringResources.CampaignDetail))
                CampaignDetail = parameters.GetValue<TaskCampaignData>(CommonStringResources.CampaignDetail);

            // Without a data connection nothing is fetched on this path and no alert is shown, so
            // the web view gets no content.
            if (SelectedItem != null)
            {
                if (IsDataConnectionEnabled())
                {
                    readReceiptResult = await AddReadReceiptTasks(SelectedItem);
                    await GetCampaignTasks(CampaignDetail);
                }
            }

            if (parameters.ContainsKey(NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
            {
                string taskId = parameters.GetValue<string>("Id");

                // This lookup runs before the connectivity check. If it yields no campaign data,
                // CampaignDetail keeps whatever the parameters supplied.
                await GetCampaignDetail(taskId);

                if (IsDataConnectionEnabled())
                {
                    await GetCampaignTasks(CampaignDetail);
                }
            }
        }

        /// <summary>
        /// Reopens the task. On success the Mark Complete button returns and Undo hides, while
        /// SelectedItem and the rendered page are left as they were.
        /// </summary>
        private async Task MarkTaskOpen()
        {
            try
            {
                // This return comes before AllowNavigation and Busy are changed, so skipping the
                // resets at the end of the method leaves nothing altered.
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
                // Busy and AllowNavigation are restored at the end of the method whether the call
                // succeeded, reported a failure or threw.
                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal), (result) => status = result, null, resetBusyIndicator: true);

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
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }
        /// <summary>
        /// Completes the task. On success it hides Mark Complete, shows Undo, writes the new status
        /// into SelectedItem and rebuilds the page, so the status line reads Completed and the
        /// Acknowledge link disappears.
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

                int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                Busy = true;

                await InvokeAsync(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal), (result) => status = result, null, resetBusyIndicator: true);
                if (status.OperationSuccess)
                {
                    IsMarkCompleteButtonVisible = false;
                    IsMarkUndoButtonVisible = true;
                    // SelectedItem must be updated before rendering because RenderPage prints
                    // SelectedItem.StatusDescription. The flags above must also be set first,
                    // since the Acknowledge link is drawn only while IsMarkCompleteButtonVisible
                    // is true.
                    SelectedItem.Status = TaskStatusVal;
                    SelectedItem.StatusDescription = TaskStatus.Completed.ToString();

                    // Cached CMS JSON avoids a second request. The content is fetched again only
                    // when none was kept.
                    if (CampaignCMS.IsNotNullOrWhiteSpace())
                    {
                        RenderPage(CampaignCMS);
                    }
                    else
                    {
                        await GetCampaignTasks(CampaignDetail);
                    }


                    _isOperationPerformed = true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                Busy = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }


        /// <summary>
        /// Fetches the campaign body by id, token and CDN hash and renders it. It returns true only
        /// when non-blank content came back and was rendered. Being offline, getting empty content
        /// or hitting an exception all return false.
        /// </summary>
        async Task<bool> GetCampaignTasks(TaskCampaignData campaignDetail)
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

                Busy = true;
                // Cleared first so that a failed or empty fetch cannot leave older content behind
                // for MarkTaskComplete to re-render.
                CampaignCMS = null;
                await InvokeAsync(() => _taskService.GetTaskCampaignDetail(campaignDetail.CampaignId, campaignDetail.CampaignToken, campaignDetail.CDNHash, GetCurrentCancellationToken()), (result) => CampaignCMS = result, null, resetBusyIndicator: true);
                if (CampaignCMS.IsNotNullOrWhiteSpace())
                {
                    RenderPage(CampaignCMS);
                    return true;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                // Busy is cleared on every exit, including the early offline return and the
                // exception path.
                Busy = false;
            }

            return false;
        }


        /// <summary>
        /// Builds the full HTML document in this order: a header with the HTML-encoded campaign
        /// name, an optional status line, an optional end date, the CMS body, and finally the
        /// Acknowledge link.
        /// </summary>
        private void RenderPage(string campaignCMS)
        {
            JObject jdata = JObject.Parse(campaignCMS);
            // Expects the JSON shape story.content.body holding an array of blocks. Each block
            // becomes one CmsContent, and its GetHtml output is appended in order.
            IList<JToken> results = jdata["story"]["content"]["body"].Children().ToList();
            string html = string.Empty;

            foreach (JToken token in results)
            {
                // Missing keys yield null through the ?. operators rather than throwing, so a
                // block may carry only some of these fields.
                CmsContent anno = new CmsContent()
                {
                    text = token["text"]?.ToString(),
                    type = token["type"]?.ToString(),
                    strong = token["strong"]?.ToString(),
                    component = token["component"]?.ToString(),
                    image = token["image"]?.ToString(),
                    style = token["style"]?.ToString(),
                    height = token["height"]?.ToString(),
                    alt_text = token["alt_text"]?.ToString(),
                    video = token["video"]?.ToString(),
                    link = token["link"]?.ToString()
                };
                html += anno.GetHtml();
            }

            // The status section is omitted when the description is blank, and the end-date
            // section is skipped when there is no end date. The date format "d{0} MMM yyyy hh:mm
            // tt" lets the braces pass through ToString literally, so day 5 gives "5{0} ...".
            // string.Format then replaces {0} with what UnitConverter.GetSuffixInDate returns for
            // "5".
            HtmlSource = new HtmlWebViewSource
            {
                Html = @"<!DOCTYPE html> <html lang='en' xmlns='http://www.w3.org/1999/xhtml'><head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'><title></title><style>  " + HtmlStyleContant.CampaignStyle + @"</style></head> <body><div class='box'>" +
                        "<div class='row header'><h1 id='head'>" + WebUtility.HtmlEncode(CampaignDetail.CampaignName) + "</h1>" +
                        (string.IsNullOrWhiteSpace(SelectedItem?.StatusDescription) ? string.Empty : @"<hr/><div id='detailLabel'>" + SeafarerResources.StatusColon +
                        "</div><div id='detail'>" + WebUtility.HtmlEncode(SelectedItem?.StatusDescription) + "</div> ") +
                        (!string.IsNullOrWhiteSpace(CampaignDetail?.CampaignEndDate?.ToString())
                        ? "<hr/><div id = 'detailLabel'>Active until :</div><div id='detail'>" + string.Format(CampaignDetail?.CampaignEndDate?.ToString("d{0} MMM yyyy hh:mm tt"), UnitConverter.GetSuffixInDate(CampaignDetail?.CampaignEndDate?.Day.ToString())) +
                        "</div> " : string.Empty) +
                        " </div><div class='row content'>" + html + "</div>" +
                        (IsMarkCompleteButtonVisible ? @"<div id='bottom' class='card'><div class='row footer'> <a href = 'ExecuteCommand=MarkAsComplete' class='center button' style='margin:auto'>" + SeafarerResources.Acknowledge + "</a></div></div>" : string.Empty)
                        + " </div></body></html>",
            };
        }


        /// <summary>
        /// Resolves the campaign from a task id. CampaignDetail changes only when the response
        /// carries CampaignData, so an empty lookup keeps the previous value.
        /// </summary>
        async Task GetCampaignDetail(string taskId)
        {
            UserTaskDetail userTaskDetail = new UserTaskDetail();
            await InvokeAsync(() => _taskService.GetTaskCampaignDetailsByTaskId(taskId, GetCurrentCancellationToken()), (result) => { userTaskDetail = result; }, null, resetBusyIndicator: true);
            if (userTaskDetail != null && userTaskDetail.CampaignData != null)
            {
                CampaignDetail = userTaskDetail.CampaignData;
            }
        }
    }
}
