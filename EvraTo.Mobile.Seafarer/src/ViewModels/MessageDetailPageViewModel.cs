/*
 * Shows one notification message, prepares its action button and links, and records that it was
 * read. On navigation the message comes from the parameters; its JSON Data sets the action label,
 * its SystemUrlLink additional data becomes LinksList, and an unseen message is marked read
 * through the notification service. ActionCommand parses the same Data again to choose a route and
 * build navigation parameters, and LinkTap opens a link in the browser. Both commands are disabled
 * while Busy is true. The message field is the state shared by the navigation handler, the label
 * logic and the action.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using NotificationsReadReceipt = EvraTo.Mobile.Seafarer.Models.NotificationMessage;
using SeafarerResource = EvraTo.Mobile.Seafarer.Resources.Dictionary;

#endregion

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    ///     The MessageDetailPageViewModel class.
    /// </summary>
    /// <seealso cref="EvraTo.Mobile.Seafarer.ViewModels.SeafarerBaseViewModel" />
    public class MessageDetailPageViewModel : SeafarerBaseViewModel
    {
        #region  Fields

        private readonly ISettingService _settingService;
        private readonly INotificationService _notificationService;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _dialogService;

        /// <summary>
        /// Backs Message. PerformAction reads it directly, so the action always applies to the
        /// message received in OnNavigatedTo.
        /// </summary>
        private NotificationMessage message;
        private string _startPage;
        private bool _isLinksAvailable;
        private List<URLData> _linksList;

        private DelegateCommand _actionCommand;
        private DelegateCommand<URLData> _linkTap;

        #endregion

        #region Observable Properties

        public List<URLData> LinksList
        {
            get { return _linksList; }
            set { SetProperty(ref _linksList, value); }
        }
        
        public bool IsLinksAvailable
        {
            get { return _isLinksAvailable; }
            set { SetProperty(ref _isLinksAvailable, value); }
        }

        public NotificationMessage Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// Holds the Data dictionary parsed by GetActionMessage. PerformAction parses Data again
        /// instead of reading this value.
        /// </summary>
        private Dictionary<string, string> DataDictionaries { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// ObservesProperty re-runs the CanExecute check whenever Busy changes, so the button is
        /// enabled again once a call finishes.
        /// </summary>
        public DelegateCommand ActionCommand => _actionCommand ?? (_actionCommand = new DelegateCommand(PerformAction, () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Uses the same Busy guard as ActionCommand, so a link cannot be opened while a service
        /// call is running.
        /// </summary>
        public DelegateCommand<URLData> LinkTap => _linkTap ?? (_linkTap = new DelegateCommand<URLData>(async (obj) => await OpenUrl(obj), (obj) => !Busy).ObservesProperty(() => Busy));
        #endregion

        #region Constructor
        public MessageDetailPageViewModel(
            IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            ISettingService settingService,
            INotificationService notificationService,
            PageDialogService dialogService) : base(exService ,securityService, navigationService, eventAggregator)
        {
            _settingService = settingService;
            _dialogService = dialogService;
            _notificationService = notificationService;
            _navigationService = navigationService;
        }
        #endregion

        #region Base Overrides
        /// <summary>
        /// binding page text values as per selected language
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // Resource keys whose texts SetSelectedLanguageByKey loads for the page labels.
            var keys = new List<string>
            {
                "MessageDetail",
                "Links"
            };

            SetSelectedLanguageByKey(keys);

            if (parameters.ContainsKey(SeafarerResource.NavigationParams.NotificationMessage))
            {
                Message = parameters.GetValue<NotificationMessage>(SeafarerResource.NavigationParams.NotificationMessage);
                // The action label is only derived when Data has content. Otherwise ActionMessage
                // and HasAction keep the values they arrived with.
                if (Message.Data.IsNotNullOrWhiteSpace())
                {
                    GetActionMessage(Message);
                }
                // The message's web links (SystemUrlLink data) are listed under Links.
                LinksList = Message.AdditionalData?.Where(d => d.Type == (int)MessageAdditionalDataType.SystemUrlLink).Select(d => JsonConvert.DeserializeObject<URLData>(d.Data.ToString())).ToList();
                // LinksList is null when the message has no additional data. A null Count compared
                // with 0 is false, so the Links section stays hidden.
                IsLinksAvailable = LinksList?.Count > 0;
            }

            // The read receipt is sent before the base navigation handler runs.
            if (!Message.HasSeen)
                await MarkAsRead(Message);

            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// if the notification parameter having Action

        /// </summary>
        private async void PerformAction()
        {
            var obj = message;
            // Data is a JSON object of string values, for example
            // {"Action":"NewAssignmentPage","Id":"42"}.
            var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.Data);                   

            var param = new NavigationParameters();
            var path = string.Empty;
            string Id = string.Empty;

            if (data.ContainsKey("Action"))
            {
                string pageName = data["Action"];

                // The button label still comes from the DocUploadMetaDataPage case in
                // GetActionMessage, but navigation goes to DocumentMetaDataPage.
                if (!string.IsNullOrWhiteSpace(pageName) && pageName.Equals("DocUploadMetaDataPage"))
                {
                    pageName = "DocumentMetaDataPage";
                }

                // The destination page receives the message itself, as the inbox and a push pass it.
                param.Add(SeafarerResource.NavigationParams.NotificationMessage, obj);

                // The home route is built with its page root. It is used when several task ids are
                // given for UserTasksDetailPage.
                _startPage = SeafarerResource.PageLibrary.GetPageWithPageRoot("HomePage");

                if (data.ContainsKey("Id"))
                {
                    // Id is trimmed before use, and a null value is not added to the parameters.
                    Id = data["Id"]?.Trim();
                    if (Id != null)
                    {
                        param.Add("Id", Id);
                    }
                }

                if (data.ContainsKey("Description"))
                    param.Add("Description", data["Description"]);

                if (obj?.AdditionalData != null)
                {
                    param.Add("AdditionalData", obj.AdditionalData);
                }

                // Adding IsFromNotificationMessage as true which indicate that this page is fired from notification message
                param.Add("IsFromNotificationMessage", true);

                if (pageName.IsNotNullOrWhiteSpace())
                {

                    // Any page name containing WebContentPage takes its URL from the Description
                    // value and gets a fixed page title.
                    if (pageName.Contains("WebContentPage"))
                    {
                        param.Add("URL",data["Description"]);
                        param.Add("pagetitle", "Runway");
                    }

                    // With Id "12,15" the split gives two parts, so UserTasksDetailPage goes to
                    // the home route and other pages go to their own route. A single id such as
                    // "12", or an empty Id, gives one part and always goes to pageName.
                    if (Id?.Split(',').Length > 1)
                    {
                        if(pageName == "UserTasksDetailPage")
                            path = _startPage;
                         else
                             path = pageName ?? "";
                    }
                    else
                        path = pageName ?? "";
                }
            }
            else
            {
                // A message with no Action key goes to the home route. An Action that is present
                // but blank leaves path as an empty string.
                path = SeafarerResource.PageLibrary.GetPageWithPageRoot("HomePage");
            }
            await Navigation.NavigateAsync(path, param);
        }

        /// <summary>
        /// Mark as read a message by user
        /// </summary>
        private async Task<bool> MarkAsRead(NotificationMessage obj)
        {
            // When there is no data connection, the message stays unseen and the service is not
            // called, so a later visit tries again.
            if (!IsDataConnectionEnabled())
            {
                obj.HasSeen = false;
                return false;
            }

            if (obj == null)
                return false;

            Result<string> ValueResult = null;

            var ReadRequest = new NotificationsReadReceiptRequest()
            {
                NotificationId = obj.Id,
                ReadDateTime = DateTime.UtcNow
            };
            // The callback copies the service result into ValueResult. A null result is treated
            // below the same way as a failure.
            await InvokeAsync(() => _notificationService.MarkAsRead(ReadRequest, GetCurrentCancellationToken()), result => { ValueResult = result; }, null, true, true);

            // ReadOnTime is set to the same UTC time that was sent in the request, so the local
            // record matches the server receipt.
            if (ValueResult != null && ValueResult.Success)
            {
                obj.ReadOnTime = ReadRequest.ReadDateTime;
                obj.HasSeen = true;
            }

            else
            {
                obj.HasSeen = false;
            }

            // Returns true only when the service reported success.
            return ValueResult != null && ValueResult.Success;
        }

        /// <summary>
        /// Get Message string for every notification message
        /// </summary>
        private void GetActionMessage(NotificationMessage message)
        {
            // The JSON is read from the Message property, but the label is written to the message
            // parameter. OnNavigatedTo passes Message itself, so both refer to the same object.
            DataDictionaries = JsonConvert.DeserializeObject<Dictionary<string, string>>(Message.Data);
            string AssignmentID = string.Empty;

            if (DataDictionaries.ContainsKey("Action"))
            {
                if (DataDictionaries.ContainsKey("Id"))
                {
                    AssignmentID = DataDictionaries["Id"]?.Trim();
                }

                switch (DataDictionaries.GetValueOrNull("Action"))
                {
                    case "DocUploadMetaDataPage":
                        message.ActionMessage = "Upload Document";
                        message.HasAction = true;
                        break;
                    case "NewAssignmentPage":
                        message.ActionMessage = "View Assignment";
                        message.HasAction = true;
                        break;
                    case "UserTasksDetailPage":
                        // A comma-separated Id with more than one value gives the plural label.
                        // For example, "3,7" splits into two parts and shows "View Tasks".
                        if (AssignmentID.Split(',').Length > 1)
                        {  
                            message.ActionMessage = "View Tasks";                  
                        }
                        else
                            message.ActionMessage = "View Task";
                        message.HasAction = true;
                        break;
                    case "AcceptedNextAssignmentDetailPage":
                        message.ActionMessage = "View Assignment";
                        message.HasAction = true;
                        break;
                    case "AvailabilityPage":
                        message.ActionMessage = "Update Availibility";
                        message.HasAction = true;
                        break;
                    case "CampaignDetailsPage":
                        message.ActionMessage = "View Campaign";
                        message.HasAction = true;
                        break;
                    case "DocumentAndCertPage":
                        message.ActionMessage = "View Document(s)";
                        message.HasAction = true;
                        break;
                    case "MyDocumentsPage":
                        message.ActionMessage = "View Document(s)";
                        message.HasAction = true;
                        break;
                    case "PortAgentDetailsPage":
                        message.ActionMessage = "View Assignment";
                        message.HasAction = true;
                        break;
                    case "ExpenseMainPage":
                        message.ActionMessage = "Open Expense";
                        message.HasAction = true;
                        break;
                    case "CalendarPage":
                        message.ActionMessage = "Open Schedule";
                        message.HasAction = true;
                        break;
                    case "NextOfKinListPage":
                        message.ActionMessage = "Open Next of Kin";
                        message.HasAction = true;
                        break;
                    // Any Action value not listed here still shows a button, with the generic
                    // label "Open".
                    default:
                        message.ActionMessage = "Open";
                        message.HasAction = true;
                        break;
                }
            }
            else
            {
                // With no Action key the action button is hidden and its label is cleared.
                message.HasAction = false;
                message.ActionMessage = string.Empty; 
            }
        }

        /// <summary>
        /// Opens a tapped link, with its query string, in the browser.
        /// </summary>
        public async Task OpenUrl(URLData data)
        {
            // When QueryParameters is blank the Url is opened as it is. Otherwise "?" and the
            // query parameters are appended, for example "a=1&b=2".
            await Browser.OpenAsync(string.IsNullOrWhiteSpace(data.QueryParameters) ? data.Url : data.Url + "?" + data.QueryParameters);
        }
        #endregion
    }
}
