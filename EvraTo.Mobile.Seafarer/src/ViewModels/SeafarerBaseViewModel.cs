using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Views;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Microsoft.AppCenter;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public abstract class SeafarerBaseViewModel : BaseViewModel
    {
        private bool _isPullToRefresh;
        public bool IsPullToRefresh
        {
            get { return _isPullToRefresh; }
            set { SetProperty(ref _isPullToRefresh, value); }
        }
        private bool _updateFailed;

        public bool UpdateFailed
        {
            get { return _updateFailed; }
            set { SetProperty(ref _updateFailed, value); }
        }

        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set { SetProperty(ref _statusText, value); }
        }

        private bool _successVisibility = false;
        public bool SuccessVisibility
        {
            get { return _successVisibility; }
            set { SetProperty(ref _successVisibility, value); }
        }

        private bool _statusVisibility;
        public bool StatusVisibility
        {
            get { return _statusVisibility; }
            set { SetProperty(ref _statusVisibility, value); }
        }

        private Prism.Services.IPageDialogService _dialogService;
        public Prism.Navigation.NavigationParameters _navigationParameters = null;
        private readonly ISettingService _settingService;

        private string _offlineErrorMessage;
        public string OfflineErrorMessage
        {
            get { return _offlineErrorMessage; }
            set { SetProperty(ref _offlineErrorMessage, value); }
        }

        private readonly IAppSettings appSettings;
        private bool _isOfflineMessageVisible;
        public bool IsOfflineMessageVisible
        {
            get { return _isOfflineMessageVisible; }
            set { SetProperty(ref _isOfflineMessageVisible, value); }
        }

        private bool _showSafetyObservation;
        public bool ShowSafetyObservation
        {
            get { return _showSafetyObservation; }
            set { SetProperty(ref _showSafetyObservation, value); }
        }

        public static DateTime OfflineDateTime;

        private bool _isVLoyaltyVisible;
        public bool IsVLoyaltyVisible
        {
            get { return _isVLoyaltyVisible; }
            set { SetProperty(ref _isVLoyaltyVisible, value); }
        }

        private Uri _vLoyaltyIconUrl;
        public Uri VLoyaltyIconUrl
        {
            get { return _vLoyaltyIconUrl; }
            set { SetProperty(ref _vLoyaltyIconUrl, value); }
        }

        private Uri _vLoyaltySelectedIconUrl;
        public Uri VLoyaltySelectedIconUrl
        {
            get { return _vLoyaltySelectedIconUrl; }
            set { SetProperty(ref _vLoyaltySelectedIconUrl, value); }
        }

        private string _vLoyaltyDisplayName;
        public string VLoyaltyDisplayName
        {
            get { return _vLoyaltyDisplayName; }
            set { SetProperty(ref _vLoyaltyDisplayName, value); }
        }

        private ExpenseModuleAvaialability _menuManager;
        public ExpenseModuleAvaialability MenuManager
        {
            get { return _menuManager; }
            set { SetProperty(ref _menuManager, value); }
        }

        #region Page Navigation
        INavigationService _navigationService;
        string _uriPath;
        String _selectedPage;

        DelegateCommand _homeTapCommand;
        DelegateCommand _calendarTapCommand;
        DelegateCommand _uploadTapCommand;
        DelegateCommand _profileTapCommand;
        DelegateCommand _lifeRingTapCommand;
        DelegateCommand _plannedAssignmentTapCommand;
        DelegateCommand _vLoyaltyTapCommand;
        DelegateCommand<string> _seafarerHelpPageCommand;
        DelegateCommand _viewFaqCommand;
        DelegateCommand _backCommand;
        DelegateCommand _endSessionCommand;

        bool _isHomeSelected;
        bool _isCalendarSelected;
        bool _isUploadSelected;
        bool _isProfileSelected;
        bool _isLifeRingSelected;
        bool _isPlannedAssignmentSelected;
        bool _ishelpSelected;
        bool _isNoPageInfoAvailable;
        bool _isTravelTaskAvailable;
        private bool _isConnectionEnabled;

        private bool _isCalenderNotifiationVisible = false;
        public bool IsCalenderNotifiationVisible
        {
            get { return _isCalenderNotifiationVisible; }
            set { SetProperty(ref _isCalenderNotifiationVisible, value); }

        }

        public bool IsConnectionEnabled
        {
            get { return _isConnectionEnabled; }
            set { _isConnectionEnabled = value; }
        }

        DataConsentResponse _dataConsentResponse;
        TermsConditionsResponse _termsConditionsResponse;
        AppSummaryResponse _appSummaryResponse;

        public bool IsHomeSelected
        {
            get { return _isHomeSelected; }
            set { SetProperty(ref _isHomeSelected, value); }
        }

        public bool IsCalendarSelected
        {
            get { return _isCalendarSelected; }
            set { SetProperty(ref _isCalendarSelected, value); }
        }

        public bool IsUploadSelected
        {
            get { return _isUploadSelected; }
            set { SetProperty(ref _isUploadSelected, value); }
        }

        public bool IsProfileSelected
        {
            get { return _isProfileSelected; }
            set { SetProperty(ref _isProfileSelected, value); }
        }

        public bool IsLifeRingSelected
        {
            get { return _isLifeRingSelected; }
            set { SetProperty(ref _isLifeRingSelected, value); }
        }
        public bool IsPlannedAssignmentSelected
        {
            get { return _isPlannedAssignmentSelected; }
            set { SetProperty(ref _isPlannedAssignmentSelected, value); }
        }

        public bool IsHelpSelected
        {
            get { return _ishelpSelected; }
            set { SetProperty(ref _ishelpSelected, value); }
        }

        public bool IsNoPageInfoAvailable
        {
            get { return _isNoPageInfoAvailable; }
            set { SetProperty(ref _isNoPageInfoAvailable, value); }
        }

        public bool IsTravelTaskAvailable
        {
            get { return _isTravelTaskAvailable; }
            set { SetProperty(ref _isTravelTaskAvailable, value); }
        }

        string _htmlContent;
        public string HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }

        bool _showFAQButton;
        public bool ShowFAQButton
        {
            get { return _showFAQButton; }
            set { SetProperty(ref _showFAQButton, value); }
        }

        string _NoRecordsMessage = "No Records Found";
        public string NoRecordsMessage
        {
            get { return _NoRecordsMessage; }
            set { SetProperty(ref _NoRecordsMessage, value); }
        }

        public Prism.Commands.DelegateCommand HomeTapCommand =>
                    _homeTapCommand ?? (_homeTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetPageWithPageRoot("HomePage"))));

        public Prism.Commands.DelegateCommand CalendarTapCommand =>
                   _calendarTapCommand ?? (_calendarTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetTabPageFromMasterPage("SchedulePage"))));

        public Prism.Commands.DelegateCommand UploadTapCommand =>
                   _uploadTapCommand ?? (_uploadTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetTabPageFromMasterPage("DocumentMetaDataPage"))));

        public Prism.Commands.DelegateCommand ProfileTapCommand =>
                   _profileTapCommand ?? (_profileTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetTabPageFromMasterPage("ProfileInformationPage"))));

        public Prism.Commands.DelegateCommand LifeRingTapCommand =>
                   _lifeRingTapCommand ?? (_lifeRingTapCommand = new DelegateCommand(async () => await IconTap("SafetyPage")));

        public Prism.Commands.DelegateCommand PlannedAssignmentTapCommand =>
                   _plannedAssignmentTapCommand ?? (_plannedAssignmentTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetTabPageFromMasterPage("PlannedAssignmentsPage"))));

        public Prism.Commands.DelegateCommand VLoyaltyTapCommand =>
                   _vLoyaltyTapCommand ?? (_vLoyaltyTapCommand = new DelegateCommand(async () => await IconTap(PageLibrary.GetTabPageFromMasterPage("VLoyaltyPage"))));

        public Prism.Commands.DelegateCommand<string> SeafarerHelpPageCommand =>
                    _seafarerHelpPageCommand ?? (_seafarerHelpPageCommand = new DelegateCommand<string>(HelpPage));

        public Prism.Commands.DelegateCommand ViewFaqCommand =>
           _viewFaqCommand ?? (_viewFaqCommand = new DelegateCommand(async () => await NavigateToThisPage("SeafarerHelpPage"), () => !Busy).ObservesProperty(() => Busy));

        public Prism.Commands.DelegateCommand BackCommand =>
                    _backCommand ?? (_backCommand = new DelegateCommand(async () => await Back()));

        public Prism.Commands.DelegateCommand EndSessionCommand =>
                    _endSessionCommand ?? (_endSessionCommand = new DelegateCommand(async () => await EndSession(), () => !Busy).ObservesProperty(() => Busy));

        DelegateCommand _contactUsCommand;
        public Prism.Commands.DelegateCommand ContactUsCommand =>
            _contactUsCommand ?? (_contactUsCommand = new DelegateCommand(async () => { await NavigateToContactUsPage(); }, () => !Busy).ObservesProperty(() => Busy));

        private async Task<string> GetCMSContent()
        {
            string url = string.Empty;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                await InvokeAsync(() => _crewService.GetCMSContent(GetCurrentCancellationToken()), (result) =>
                {
                    url = result.Replace("\"", String.Empty);
                });
            }
            return url;
        }


        async Task ShowOfflineInformationPopup(bool isConnectionEnabled)
        {
            try
            {
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();

                if (currentPage != null && (currentPage.GetType() == typeof(HomePage) || currentPage.GetType() == typeof(SeafarerHelpPage) || currentPage.GetType() == typeof(ProfileInformationPage)
                    || currentPage.GetType() == typeof(PortAgentDetailsPage) || currentPage.GetType() == typeof(LoginSeafarerPage) || currentPage.GetType() == typeof(AccountSettingsPage)
                    || currentPage.GetType() == typeof(CreateAccountVerificationPage) || currentPage.GetType() == typeof(VerificationCodePage) || currentPage.GetType() == typeof(TasksDetailsPage)
                    || currentPage.GetType() == typeof(ViewContactDetails) || currentPage.GetType() == typeof(AppointmentPage) || currentPage.GetType() == typeof(ViewMedicalDetailsPage) || currentPage.GetType() == typeof(SeafarerTravelDetailsPage)))
                {
                    if (!isConnectionEnabled)
                    {
                        this.IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                        this.IsPopUpDisplayed = false;
                        Busy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                #if DEBUG
                Exception.Error(GetType().Name, ex, true);
                #endif
            }
        }

        private void HandleConnectivityChangedEventHandlerAsync(object sender,ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                IsOfflineMessageVisible = false;
                VisibilitySafetyObservation();
                _ = SendOfflineSafetyReports();
            }
            else
            {
                OfflineDateTime = DateTime.Now;
                OfflineErrorMessage = SeafarerResources.OfflineErrorMsg + OfflineDateTime.ToString("dd/MM/yy HH:mm");
                IsOfflineMessageVisible = true;
                VisibilitySafetyObservation();
            }
        }
        static readonly System.Threading.SemaphoreSlim _offlineSafetyReportsGate = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Sends the safety reports that the report page saved while offline, with their rules and
        /// photos, once the network is back and a user is signed in; each one sent leaves the
        /// local store. One send runs at a time, however many pages see the network return.
        /// </summary>
        protected async Task SendOfflineSafetyReports()
        {
            if (!IsDataConnectionEnabled() || await _settingService.GetSetting("vsid") == null || !await _offlineSafetyReportsGate.WaitAsync(0))
                return;
            try
            {
                List<VRule> rules = await _settingService.GetAllIncidentSelectedVRule();
                List<Attachment> attachments = await _settingService.GetAllAttachmentOfSafety();
                foreach (IncidentDetails report in await _settingService.GetAllIncidentDetails())
                {
                    report.RuleIds = rules.Where(r => r.IncidentId == report.IncidentId).Select(r => r.RuleId).ToList();
                    report.Attachment = attachments.FirstOrDefault(a => a.IncidentId == report.IncidentId);
                    bool sent = false;
                    await InvokeAsync(() => Security.PostSafetyIncidentDetails(report, report.IsAnonymousSubmission), res => sent = res, leaveBusyFlagAlone: true);
                    if (sent)
                        await _settingService.DeleteIncidentDetail(report);
                }
            }
            finally
            {
                _offlineSafetyReportsGate.Release();
            }
        }

        private async Task VisibilitySafetyObservation()
        {
            try
            {
                string SafetyObservation = (await _settingService.GetSetting("SafetyObservation"))?.SettingValue;
                if (!IsDataConnectionEnabled() && !string.IsNullOrWhiteSpace(SafetyObservation) && "true".Contains(SafetyObservation)) ShowSafetyObservation = true;
                else ShowSafetyObservation = false;
            }
            catch (Exception) 
            {
                ShowSafetyObservation = false;
            }
        }

        async Task IconTap(string navigatedPage)
        {
            try
            {
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (App.IsSessionOut || (currentPage != null &&  (currentPage.GetType() == typeof(DocUploadListPage)) && navigatedPage.Contains("DocumentMetaDataPage"))) return;
                
                if (_selectedPage != navigatedPage)
                {
                    PageSelection();
                    await _navigationService.NavigateAsync(navigatedPage);
                }
            }
            catch (Exception ex)
            {
                System.Console.Write("Navigation Issue");
            }
        }

        void PageSelection()
        {
            try
            {
                _uriPath = GetType().Name;
                _selectedPage = _uriPath.Contains("HomePage") ? "HomePage" :
                                                    _uriPath.Contains("SchedulePage") ? "SchedulePage" :
                                                    _uriPath.Contains("CalendarPage") ? "CalendarPage" :
                                                    _uriPath.Contains("DocumentMetaDataPage") ? "DocumentMetaDataPage" :
                                                    _uriPath.Contains("ProfileInformationPage") ? "ProfileInformationPage" :
                                                    _uriPath.Contains("SafetyPage") ? "SafetyPage" :
                                                    _uriPath.Contains("PlannedAssignmentsPage") ? "PlannedAssignmentsPage" :
                                                    _uriPath.Contains("VLoyaltyPage") ? "VLoyaltyPage" :
                                                    _uriPath.Contains("VCarePage") ? "VCarePage" : string.Empty;

                IsHomeSelected = IsCalendarSelected = IsUploadSelected = IsProfileSelected = IsPlannedAssignmentSelected = IsWebContentPageSelected = IsVCarePageSelected = false;

                switch (_selectedPage)
                {
                    case "HomePage":
                        IsHomeSelected = true;
                        break;
                    case "CalendarPage":
                        IsCalendarSelected = true;
                        break;
                    case "SchedulePage":
                        IsCalendarSelected = true;
                        break;
                    case "DocumentMetaDataPage":
                        IsUploadSelected = true;
                        break;
                    case "ProfileInformationPage":
                        IsProfileSelected = true;
                        break;
                    case "SafetyPage":
                        IsLifeRingSelected = true;
                        break;
                    case "PlannedAssignmentsPage":
                        IsPlannedAssignmentSelected = true;
                        break;
                    case "VLoyaltyPage":
                        IsWebContentPageSelected = true;
                        break;
                    case "VCarePage":
                        IsVCarePageSelected = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        async Task NavigateToThisPage(string page)
        {
            if (App.IsSessionOut) return;
            
            if (!GetType().Name.Contains(page)) await _navigationService.NavigateAsync(page);
            IsHelpSelected = false;
        }

        void HelpPage(string pageName = "")
        {
            IsHelpSelected = !IsHelpSelected;
            if (!IsHelpSelected)
            {
                HtmlContent = null;
            }

            if (Utility.CommonExtension.IsNotNullOrWhiteSpace(pageName))
            {
                GetCmsHelpContent(pageName);
            }
        }

        private async void GetCmsHelpContent(string pageName)
        {
            CmsGuidance cmsGuidance = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                await InvokeAsync(() => _contentService.GetHelpCMSGuidance(pageName, GetCurrentCancellationToken()), (result) =>
                {
                    cmsGuidance = result;
                });

                if (cmsGuidance != null)
                {
                    await GetCmsContentDetails(cmsGuidance);
                }
            }
        }

        private async Task<bool> GetCmsContentDetails(CmsGuidance cmsGuidance)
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

                //get cms content            
                string CmsDetails = null;
                await InvokeAsync(() => _contentService.GetCmsDetails(cmsGuidance.CmsId, cmsGuidance.Token, cmsGuidance.CdnHash, GetCurrentCancellationToken()), (result) =>
                {
                    CmsDetails = result;
                }, null, true, true);

                if (CmsDetails.IsNotNullOrWhiteSpace())
                {
                    RenderPage(CmsDetails);
                    return true;
                }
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
            return false;
        }

        private void RenderPage(string contentCMS)
        {
            JObject body = JObject.Parse(contentCMS);
            IList<JToken> results = (IList<JToken>)body["story"]["content"]["body"].Children().ToList();

            //check faq button yes or no
            try
            {
                var showFAQButton = body["story"]["content"]["ShowFAQButton"]?.ToString();
                if (!string.IsNullOrWhiteSpace(showFAQButton))
                {
                    ShowFAQButton = Convert.ToBoolean(showFAQButton);
                }
            }
            catch (Exception)
            {

            }

            var resultCMS = string.Empty; //To store text on the content

            foreach (var result in results)
            {
                CmsContent content = new CmsContent
                {
                    text = result["text"]?.ToString(),
                    type = result["type"]?.ToString(),
                    strong = result["strong"]?.ToString(),
                    component = result["component"]?.ToString(),
                    image = result["image"]?.ToString(),
                    style = result["style"]?.ToString(),
                    height = result["height"]?.ToString(),
                    alt_text = result["alt_text"]?.ToString(),
                    video = result["video"]?.ToString(),
                    link = result["link"]?.ToString()
                };

                resultCMS += content.GetHtml();
            }

            HtmlContent = "<!DOCTYPE html><html lang='en' xmlns='http://www.w3.org/1999/xhtml'><head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'><title></title><style>  " +
                HtmlStyleContant.CampaignStyle +
                "</style></head><body><div class='box'>" +
                resultCMS + "</div></body></html>";
        }




        protected virtual async Task Back()
        {
            try
            {
                var currentPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                if (currentPage != null && currentPage.GetType() == typeof(DocUploadListPage))
                {
                    ClearNavigationStack(1);
                }
                await Navigation.GoBackAsync(_navigationParameters);
            }
            catch (Exception ex)
            {
                this.IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                this.IsPopUpDisplayed = false;
            }
        }

        private async Task NavigateToContactUsPage()
        {
            try
            {
                Busy = true;
                await Navigation.NavigateAsync("ContactUsPage");
            }
            catch
            {
                Busy = false;
            }
            finally
            {
                Busy = false;
            }
        }

        public DelegateCommand FilterSelectCommand =>
                _filterSelectCommand ?? (_filterSelectCommand = new DelegateCommand(() =>
                {
                    FilterSelected?.Invoke();
                }));

        public DelegateCommand SortSelectCommand =>
                _sortSelectCommand ?? (_sortSelectCommand = new DelegateCommand(() =>
                {
                    SortSelected?.Invoke();
                }));

        private bool _isWebContentPageSelected;
        public bool IsWebContentPageSelected
        {
            get { return _isWebContentPageSelected; }
            set { SetProperty(ref _isWebContentPageSelected, value); }
        }

        private bool _isVCarePageSelected;
        public bool IsVCarePageSelected
        {
            get { return _isVCarePageSelected; }
            set { SetProperty(ref _isVCarePageSelected, value); }
        }

        public Prism.Commands.DelegateCommand WebContentPageTapCommand =>
                   _webContentPageTapCommand ?? (_webContentPageTapCommand = new DelegateCommand(async () =>
                   {
                       await IconTap(PageLibrary.GetTabPageFromMasterPage("VCarePage"));
                   }));

        Prism.Commands.DelegateCommand _webContentPageTapCommand, _filterSelectCommand, _sortSelectCommand;

        private bool _showVmsContent;
        public bool ShowVmsContent
        {
            get { return _showVmsContent; }
            set { SetProperty(ref _showVmsContent, value); }
        }

        public DelegateCommand<string> NavigateToDocumentAndCertCommand =>
         _navigateToDocumentAndCertCommand ?? (_navigateToDocumentAndCertCommand = new DelegateCommand<string>(async (id) =>
            {
                var parameters = new Prism.Navigation.NavigationParameters();
                if (string.IsNullOrWhiteSpace(id))
                {
                    await NavigateToThisPage("DocumentAndCertPage");
                }
                else
                {
                    parameters.Add(NavigationParams.ServiceId, id);
                    await _navigationService.NavigateAsync("DocumentAndCertPage", parameters);
                }
            }));
        DelegateCommand<string> _navigateToDocumentAndCertCommand;

        #region PopUp
        List<string> _filterOptionList;
        public List<string> FilterOptionList { get => _filterOptionList; set => SetProperty(ref _filterOptionList, value); }
        string _selectedFilterOption;
        public string SelectedFilterOption { get => _selectedFilterOption; set { SetProperty(ref _selectedFilterOption, value); } }
        List<string> _sortOptionList;
        public List<string> SortOptionList { get => _sortOptionList; set => SetProperty(ref _sortOptionList, value); }
        string _selectedSortOption;
        public string SelectedSortOption { get => _selectedSortOption; set { SetProperty(ref _selectedSortOption, value); } }

        public event Action FilterSelected;
        public event Action SortSelected;
        #endregion
        string crewDisplayName;
        public string CrewDisplayName { get => crewDisplayName; set => SetProperty(ref crewDisplayName, value); }
        string currentFriendlyStatus;
        public string CurrentFriendlyStatus { get => currentFriendlyStatus; set => SetProperty(ref currentFriendlyStatus, value); }
        string pageTitle;
        public string PageTitle { get => pageTitle; set => SetProperty(ref pageTitle, value); }

        public string AppName => SeafarerResources.AppName;
        public string AppVersionString => Xamarin.Essentials.AppInfo.VersionString;
        #endregion

        readonly ICrewService _crewService;
        readonly IContentService _contentService;
        readonly IChatService _chatService;
        readonly INotificationService _notificationService;
        readonly INotificationManager _notificationManager;
        readonly IStatusBar _statusBar;

        

        protected SeafarerBaseViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
            _navigationService = navigationService;
            PageSelection();
            GetLoyaltyStatus();
            try
            {
                var container = ((PrismApplicationBase)Application.Current).Container;
                appSettings = container.Resolve<IAppSettings>();
                _dialogService = container.Resolve<IPageDialogService>();
                _crewService = container.Resolve<ICrewService>();
                _contentService = container.Resolve<IContentService>();
                _settingService = container.Resolve<ISettingService>();
                _chatService = container.Resolve<IChatService>();
                _notificationService = container.Resolve<INotificationService>();
                _notificationManager = container.Resolve<INotificationManager>();
                _statusBar = container.Resolve<IStatusBar>();
                IsCalenderNotifiationVisible = appSettings.IsCalendarNotificationVisible;
                IsConnectionEnabled = IsDataConnectionEnabled();
                Device.BeginInvokeOnMainThread(async () => await ShowOfflineInformationPopup(IsConnectionEnabled));
                if (!IsConnectionEnabled)
                {
                    OfflineErrorMessage = SeafarerResources.OfflineErrorMsg + OfflineDateTime.ToString("dd/MM/yy HH:mm");
                    IsOfflineMessageVisible = true;
                    VisibilitySafetyObservation();                   
                }
                else
                {
                    IsOfflineMessageVisible = false;
                    VisibilitySafetyObservation();                  
                }
                 CrossConnectivity.Current.ConnectivityChanged -= HandleConnectivityChangedEventHandlerAsync;
                CrossConnectivity.Current.ConnectivityChanged += HandleConnectivityChangedEventHandlerAsync;

            }
            catch (Exception ex)
            {
                this.IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                this.IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// filling the vloyalty image icon
        /// </summary>
        private void GetLoyaltyStatus()
        {
            if (Application.Current.Properties.ContainsKey("IsVLoyaltyVisible"))
            {
                var isLoyalityVisible = Application.Current.Properties["IsVLoyaltyVisible"] as bool?;
                IsVLoyaltyVisible = isLoyalityVisible ?? false;
            }

            if (Application.Current.Properties.ContainsKey("VLoyaltyDisplayName"))
            {
                VLoyaltyDisplayName = Application.Current.Properties["VLoyaltyDisplayName"] as string;
            }

            if (Application.Current.Properties.ContainsKey("VLoyaltyIconUrl"))
            {
                var imageUrl = Application.Current.Properties["VLoyaltyIconUrl"] as string;
                var imageSelectedUrl = Application.Current.Properties["VLoyaltySelectedIconUrl"] as string;
                VLoyaltyIconUrl = new Uri(imageUrl);
                VLoyaltySelectedIconUrl = new Uri(imageSelectedUrl);
            }
        }

        public bool IsEntryTextValid(string enteredText)
        {
            if (string.IsNullOrWhiteSpace(enteredText)) return false;

            string regularExpr = Device.RuntimePlatform == "iOS" ? "[<>&‘‘’';]" : "[<>&’';]";//Regex Convert
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(regularExpr);
            if (regex.IsMatch(enteredText))
            {
                return true;
            }
            else
            {
                return false;
            }


        }


        protected async Task NoInternetConnectionDisplayAlert()
        {
            IsPopUpDisplayed = true;
            await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
            IsPopUpDisplayed = false;
        }

        protected void RemovePreviousPage()
        {
            var currentPage = Application.Current.MainPage.Navigation;
            int previousPageIndex = currentPage.NavigationStack.Count - 2;
            List<Page> navigationStack = currentPage.NavigationStack.ToList();
            currentPage.RemovePage(navigationStack.ElementAt(previousPageIndex));
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {           
            PageSelection();
        }

        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            _statusBar.ShowStatusBar();
            var isLoginSuccess = _settingService.GetSetting("vsid").Result;
            if (!object.Equals(isLoginSuccess, null))
            {
                await GetGlobalSetting();                
            }
            IsCalenderNotifiationVisible = appSettings.IsCalendarNotificationVisible;
        }

        protected async Task<GlobalSetting> GetGlobalSetting(bool fetchFromApi = false)
        {
            GlobalSetting _globalSetting = null;
            try
            {
                AllowNavigation = false;
                Busy = true;

                if (fetchFromApi == false)
                {
                    var globalSetting = await _settingService.GetGlobalSetting();
                    _globalSetting = globalSetting;
                }
                if (fetchFromApi || _globalSetting == null)
                {
                    if (!IsConnectionEnabled)
                    {
                        return null;
                    }
                    await InvokeAsync(() => _crewService.GetGlobalSetting(GetCurrentCancellationToken()), (res) =>
                    {
                        _globalSetting = res;
                    }, null, true, true);

                    await _settingService.SaveGlobalSetting(_globalSetting);
                }

                if (_globalSetting != null && !string.IsNullOrWhiteSpace(_globalSetting.SeafarerMobile_ShowVmsContent))
                {
                    ShowVmsContent = _globalSetting.SeafarerMobile_ShowVmsContent == "1";
                }
                else
                {
                    ShowVmsContent = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
            return _globalSetting;
        }

        public string GetIP()
        {
            try
            {
                System.Net.IPAddress host = null;
                host = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()).FirstOrDefault();
                if (host != null)
                {
                    return host.ToString();
                }
                else
                {
                    var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                    var ipAddress = "";

                    foreach (var networkInterface in networkInterfaces)
                    {
                        if (networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 || networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                        {
                            var addresses = networkInterface.GetIPProperties().UnicastAddresses;
                            foreach (var address in addresses)
                            {
                                if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    ipAddress = address.Address.ToString();
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(ipAddress))
                        {
                            break;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(ipAddress))
                    {
                        return ipAddress;
                    }
                    else
                        return "";
                }
            }
            catch (Exception ex)
            {
                try
                {
                    var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                    var ipAddress = "";

                    foreach (var networkInterface in networkInterfaces)
                    {
                        if (networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 || networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                        {
                            var addresses = networkInterface.GetIPProperties().UnicastAddresses;
                            foreach (var address in addresses)
                            {
                                if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    ipAddress = address.Address.ToString();
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(ipAddress))
                        {
                            break;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(ipAddress))
                    {
                        return ipAddress;
                    }
                }
                catch (Exception ex1)
                {
                    return "";
                }
                return "";

            }
        }

        public string GetDeviceInfo()
        {
            try
            {
                var model = Xamarin.Essentials.DeviceInfo.Model;
                return model;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public string GetDeviceOS()
        {
            try
            {
                var model = Xamarin.Essentials.DeviceInfo.VersionString;
                return model;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        protected async Task EndSession()
        {
            try
            {
                IsPopUpDisplayed = true;
                var Res = await _dialogService.DisplayAlertAsync("Log Out", "Do you want to end your session ?", "Yes", "No");
                IsPopUpDisplayed = false;
                await DialogAction(Res);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;

            }
        }

        protected async Task DialogAction(bool value)
        {
            try
            {
                if (App.IsSessionOut) return;

                if (!value) return;

                Busy = true;
                appSettings.CrewId = string.Empty;
                if (IsDataConnectionEnabled() && Application.Current.Properties.ContainsKey("UserName"))
                {
                    var email = Convert.ToString(Application.Current.Properties["UserName"]);
                    await UnRegisterUserForPushNotification(email);
                }
                await Security.EndSession();
                _notificationManager.UnregisterForPushNotifications();                    
                _chatService.ResetFreshChatUser();

                // delete last saved vloyalty status
                await _settingService.DeleteAllVLoyaltyStatus();

                await Navigation.NavigateAsync("LoginSeafarerPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        protected async Task UnRegisterUserForPushNotification(string emailId)
        {
            if (string.IsNullOrEmpty(emailId)) return;
            var request = new RegisterPushNotificationRequest
            {
                ACU_ClientId = ApiUriConstants.ClientId,
                ACU_Email = emailId,
                SFR_DeviceOS = Device.RuntimePlatform,
                SFR_InstallationID = AppCenter.GetInstallIdAsync().Result.ToString(),
                SFR_IsUserLoggedIn = false
            };
            var IsRegisterAppForPushNotificationSuccess = false;
            await InvokeAsync(() => _notificationService.RegisterUserForPushNotification(request, GetCurrentCancellationToken()), (res) =>
            {
                IsRegisterAppForPushNotificationSuccess = res;
            }, null, false);
        }

        protected string GetSeafarereCrewID()
        {
            if (Application.Current.Properties.ContainsKey("CrewID")) return Convert.ToString(Application.Current.Properties["CrewID"]);
            else return null;
        }

        public string GetApplicationPropertyValue(string key)
        {
            return Application.Current.Properties.ContainsKey(key) ? Convert.ToString(Application.Current.Properties[key]) : string.Empty;
        }


        public async void SetSelectedLanguageByKey(List<string> keys)
        {
            if (Application.Current.Properties.ContainsKey("languageKey") && Application.Current.Properties.ContainsKey("languageVariation")
                                                                                            && (Application.Current.Properties["languageKey"] as string) != "en" &&
                                         (Application.Current.Properties["languageVariation"] as string) != "gb")
            {
                var langId = Application.Current.Properties["languageKey"] as string;
                var variation = Application.Current.Properties["languageVariation"] as string;
                var dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);
                keys.ForEach(key =>
                {
                    var value = dataTables.Where(x => x.Key == key.ToLower()).Select(lang => lang.Value).FirstOrDefault();
                    if (value != null)
                    {
                        Application.Current.Resources[key] = value;
                    }
                    else
                    {
                        Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                    }
                });
            }
            else
            {
                keys.ForEach(key =>
                {
                    Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                });
            }
        }

        public string GetDynamicStringByKey(string key)
        {
            return Application.Current.Resources[key] as string;
        }

       public async Task<bool> AddReadReceiptTasks(Tasks tasks)
        {
            try
            {
                if (tasks != null && !tasks.HasBeenRead)
                {
                    Busy = true;
                    GenericResponse response = null;
                    var unityContainer = ((PrismApplicationBase)Application.Current).Container;
                    ITaskService _taskService = unityContainer.Resolve<ITaskService>();
                    await InvokeAsync(() => _taskService.AddReadReceipt(tasks.RecipientId, GetCurrentCancellationToken()), (res) =>
                    {
                        response = res;
                    }, null, true);
                    if (response != null && response.OperationSuccess)
                    {
                        tasks.HasBeenRead = true;
                        _navigationParameters = new NavigationParameters();
                        _navigationParameters.Add("TaskStatus", true);
                    }
                    Busy = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
                return false;
            }
        }

        /// <summary>
        /// The task a notification names by its "Id", loaded as the task page loads it; null when
        /// the page was not opened from a notification or the task is not found.
        /// </summary>
        public async Task<Tasks> GetNotifiedTask(NavigationParameters parameters)
        {
            if (!parameters.ContainsKey(NavigationParams.NotificationMessage) || !parameters.ContainsKey("Id"))
                return null;
            UserTaskDetail taskDetail = null;
            ITaskService taskService = ((PrismApplicationBase)Application.Current).Container.Resolve<ITaskService>();
            await InvokeAsync(() => taskService.GetTaskDetailsById(parameters.GetValue<string>("Id"), GetCurrentCancellationToken()), (result) => taskDetail = result);
            return taskDetail == null ? null : UserTaskDetail.ToTasks(taskDetail);
        }

        public async Task<bool> AddReadReceiptPencilledAssignment(PencilledAssignments pencilledAssignments)
        {
            try
            {
                if (pencilledAssignments != null && pencilledAssignments.ResponseTypeDescription.ToLower() == "awaitingresponse")
                {
                    Busy = true;
                    AcceptRejectPencilledAssignmentResponse response = null;
                    var unityContainer = ((PrismApplicationBase)Application.Current).Container;
                    ICrewingService _crewingService = unityContainer.Resolve<ICrewingService>();
                    await InvokeAsync(() => _crewingService.PencilledAssignmentsReadByseafarer(pencilledAssignments.CrewAssignmentId, GetCurrentCancellationToken()), (res) =>
                    {
                        response = res;
                    }, null, true);
                    if (response != null && response.ResponseTypeDescription == "ReadBySeafarer")
                    {
                        pencilledAssignments.ResponseTypeDescription = "ReadBySeafarer";
                        _navigationParameters = new NavigationParameters();
                        _navigationParameters.Add("PencilledAssignmentsStatus", "ReadBySeafarer");
                    }
                    Busy = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
                return false;
            }
        }

        public async Task<bool> ValidateTermsConditionsAndDataConsent()
        {
            try
            {
                var appDetails = new Dictionary<string, object>();
                appDetails.Add("ClientApplicationName", "EvraTo.Mobile.Seafarers");
                UserStatus userStatus = null;
                await InvokeAsync(() => Security.GetUserStatus(appDetails, GetCurrentCancellationToken()),
                   (res) => { userStatus = res; }, null, true);

                if ((userStatus != null && !userStatus.HasCurrentTermsAndConditions) || (userStatus != null && !userStatus.HasCurrentUserConsent))
                {
                    appDetails = new Dictionary<string, object>();
                    appDetails.Add("Name", userStatus.ClientApplicationName);
                    await InvokeAsync(() => Security.GetApplicationSummary(appDetails, GetCurrentCancellationToken()),
                        (res) => _appSummaryResponse = res, null, true);

                    var navParams = new NavigationParameters();
                    if (_appSummaryResponse != null)
                    {
                        Dictionary<string, object> details = new Dictionary<string, object>();
                        details.Add("ClientApplicationName", _appSummaryResponse.clientName);
                        details.Add("ClientApplicationVersion", _appSummaryResponse.clientVersion);

                        await InvokeAsync(() => Security.ValidateTermsConditions(details, GetCurrentCancellationToken()),
                            (res) => _termsConditionsResponse = res, null, true);

                        await InvokeAsync(() => Security.ValidateDataConsentPolicy(details, GetCurrentCancellationToken()),
                            (res) => _dataConsentResponse = res, null, true);

                        navParams.Add("DataConsentResponse", _dataConsentResponse);
                        navParams.Add("AppSummaryResponse", _appSummaryResponse);
                    }

                    if (_termsConditionsResponse == null || _dataConsentResponse == null)
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgainLater, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        await Security.EndSession();
                        await Navigation.NavigateAsync("LoginSeafarerPage");
                        return false;
                    }

                    if (_termsConditionsResponse != null && !_termsConditionsResponse.hasConfirmedCurrentTermsConditions)
                    {
                        navParams.Add("TermsConditionsResponse", _termsConditionsResponse);
                        await Navigation.NavigateAsync("TermsAndConditionsPage", navParams);
                        return true;
                    }

                    if (_termsConditionsResponse != null && _termsConditionsResponse.hasConfirmedCurrentTermsConditions && (_dataConsentResponse == null || !_dataConsentResponse.hasConfirmedCurrentConsent))
                    {
                        await Navigation.NavigateAsync("DataConsentPage", navParams);
                        return true;
                    }
                    await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage"));
                    return true;
                }
                else
                {

                    await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage"));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgainLater, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                await Security.EndSession();
                await Navigation.NavigateAsync("LoginSeafarerPage");
                return false;
            }
        }

        public bool CompareTravelResponse(TravelResponse db, TravelResponse service)
        {
            if (db == null || service == null)
                return false;
            string dbString = JsonConvert.SerializeObject(db);
            string serviceString = JsonConvert.SerializeObject(service);
            if (dbString == serviceString)
            {
                appSettings.IsCalendarNotificationVisible = IsCalenderNotifiationVisible = false;
            }
            else
            {
                appSettings.IsCalendarNotificationVisible = IsCalenderNotifiationVisible = true;
            }
            return IsCalenderNotifiationVisible;
        }
    }
}
