/*
 * Drives the detail page for one accepted assignment. On navigation it gets the assignment from
 * the parameters or from the crew service (the nearest accepted one, or one fetched by id), then
 * derives the contract list, contract title, gangway status and briefing details from it. Before
 * that, OnNavigatingTo loads translated or built-in labels into the application resources that the
 * page binds to. Commands then act on the shared AcceptedNextAssignment: contact taps open tel or
 * mailto URIs, and document taps download a stream through the crew service, save it with the file
 * downloader and open it. The runway and mobilisation taps navigate to web or CMS content pages.
 * The Busy flag is observed by most commands and disables their taps while a fetch or download
 * runs.
 */
using Prism.Navigation;
using Prism.Services;
using Prism.Events;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Text;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using System.Collections.ObjectModel;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using System.IO;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System.Web;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Resources;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Next Assignment detail page view model
    /// </summary>
    public class AcceptedNextAssignmentDetailPageViewModel : SeafarerBaseViewModel
    {
        #region Private Members

        /// <summary>
        /// The dialog service
        /// </summary>
        private readonly IPageDialogService _dialogService;

        /// <summary>
        /// The download service
        /// </summary>
        private IFileDownloader _downloadService;

        /// <summary>
        /// The crew service supplies the assignment, the briefing rows, the gangway status and the
        /// document streams. The content service is used only for the runway base URIs.
        /// </summary>
        private readonly ICrewService _crewService;
        private readonly IContentService _contentService;

        /// <summary>
        /// The setting service serves two purposes: the translated label lookups in OnNavigatingTo,
        /// and the latest user's setting, whose value becomes the email in the runway URL.
        /// </summary>
        private readonly ISettingService _settingService;

        /// <summary>
        /// Taken from the IsFromNotificationMessage navigation parameter, and stays false when that
        /// parameter is absent.
        /// </summary>
        private bool IsFromNotificationMessage;

        /// <summary>
        /// Private member to hold accepted next assignment object data
        /// </summary>
        private AcceptedNextAssignment _acceptedNextAssignment;

        /// <summary>
        /// GetBriefingData replaces this as a whole collection rather than changing its items, so
        /// bindings see a new instance.
        /// </summary>
        private ObservableCollection<BriefDetail> _briefDetailForService;

        private string _title;
        private string _contractTitle;

        private bool _isContractVisible;

        /// <summary>
        /// Rebuilt in OnNavigatedTo and holds only contract entries that carry an ETT_ID.
        /// ContractCount is set from the same pass.
        /// </summary>
        private List<ContractFileDetail> _contractList;

        private Int32 _contractCount;
        /// <summary>
        /// Holds the last stream a download call received. DownloadContract and DownloadFile both
        /// write it, then dispose it in a using block once the downloader has saved it.
        /// </summary>
        private Stream _downloadedFile;
        private bool _showContractList;

        /// <summary>
        /// CheckRunway sets these from the service's status code. For no-access or unrecognised
        /// statuses only the colour changes and the text is left as it was.
        /// </summary>
        private string _runwayText;
        private Color _runwayStatusColor;

        #endregion Private Members

        #region Public Property

        /// <summary>
        /// Public property to bind the single accept notification details view model
        /// </summary>
        public AcceptedNextAssignment AcceptedNextAssignment
        {
            get => _acceptedNextAssignment;
            set => SetProperty(ref _acceptedNextAssignment, value);
        }

        /// <summary>
        /// Public property to hold the details of briefing the user 
        /// </summary>
        public ObservableCollection<BriefDetail> BriefDetailForService
        {
            get => _briefDetailForService;
            set => SetProperty(ref _briefDetailForService, value);
        }


        /// <summary>
        /// Header text that OnNavigatedTo derives from the page-title parameter. PageTitle itself
        /// is inherited from the base class.
        /// </summary>
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public string ContractTitle
        {
            get => _contractTitle;
            set => SetProperty(ref _contractTitle, value);
        }

        public bool IsContractVisible
        {
            get => _isContractVisible;
            set => SetProperty(ref _isContractVisible, value);
        }

        public List<ContractFileDetail> ContractList
        {
            get => _contractList;
            set => SetProperty(ref _contractList, value);
        }

        public Int32 ContractCount
        {
            get => _contractCount;
            set => SetProperty(ref _contractCount, value);
        }

        public Stream DownloadedFile { get => _downloadedFile; set => SetProperty(ref _downloadedFile, value); }

        public bool ShowContractList { get => _showContractList; set => SetProperty(ref _showContractList, value); }

        public string RunwayText { get => _runwayText; set => SetProperty(ref _runwayText, value); }

        public Color RunwayStatusColor { get => _runwayStatusColor; set => SetProperty(ref _runwayStatusColor, value); }

        #endregion Public Property

        #region Commands

        /// <summary>
        /// CanExecute needs an idle view model, a loaded assignment and a non-blank agent email.
        /// Only Busy is observed, so replacing AcceptedNextAssignment on its own does not re-raise
        /// CanExecuteChanged.
        /// </summary>
        private DelegateCommand _emailTapCommand;

        /// <summary>
        /// Public command to handle view email tap
        /// </summary>
        public DelegateCommand EmailTapCommand =>
            _emailTapCommand ?? (_emailTapCommand = new DelegateCommand(() => EmailTap(), () => !Busy && AcceptedNextAssignment != null && !string.IsNullOrWhiteSpace(AcceptedNextAssignment.AgentEmail)).ObservesProperty(() => Busy));

        /// <summary>
        /// Same gating as the email command, but keyed on CompanyTelephone instead of AgentEmail.
        /// </summary>
        private DelegateCommand _phoneTapCommand;

        /// <summary>
        /// Public command to handle view phone tap
        /// </summary>
        public DelegateCommand PhoneTapCommand =>
            _phoneTapCommand ??
            (_phoneTapCommand = new DelegateCommand(() => PhoneTap(), () => !Busy && AcceptedNextAssignment != null && !string.IsNullOrWhiteSpace(AcceptedNextAssignment.CompanyTelephone)).ObservesProperty(() => Busy));


        private DelegateCommand _expandContractList;

        public DelegateCommand ExpandContractList =>
            _expandContractList ??
                (_expandContractList = new DelegateCommand(() => ShowAndCollapseContractList()));

        private DelegateCommand<ContractFileDetail> _contractTap;

        /// <summary>
        /// The contract tap passes isDownload true, so after saving the user is asked whether to
        /// view the file. The view command below passes false and opens the file straight away.
        /// </summary>
        public DelegateCommand<ContractFileDetail> ContractTap =>
            _contractTap ??
            (_contractTap = new DelegateCommand<ContractFileDetail>(async (obj) => await DownloadContract(obj, true), (obj) => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand<ContractFileDetail> _viewContractTap;
        public DelegateCommand<ContractFileDetail> ViewContractTap =>
            _viewContractTap ??
            (_viewContractTap = new DelegateCommand<ContractFileDetail>(async (obj) => await DownloadContract(obj, false), (obj) => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _viewCBATap;

        /// <summary>
        /// The CBA and letter-of-guarantee taps share DownloadFile and pass the document id.
        /// DownloadFile picks the saved name by comparing that id with the assignment's CBA ETT_ID
        /// and LetterOfGuaranteeId.
        /// </summary>
        public DelegateCommand ViewCBATap =>
                _viewCBATap ??
                (_viewCBATap = new DelegateCommand(async () => await DownloadFile(false, AcceptedNextAssignment?.CBA?.ETT_ID), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _viewLOGTap;

        public DelegateCommand ViewLOGTap =>
            _viewLOGTap ??
            (_viewLOGTap = new DelegateCommand(async () => await DownloadFile(false, AcceptedNextAssignment?.LetterOfGuaranteeId), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand<MobilisationGuidance> _mobilisationTapCommand;
        /// <summary>
        /// The mobilisation and runway commands have no CanExecute, so they stay enabled while Busy
        /// is set.
        /// </summary>
        public DelegateCommand<MobilisationGuidance> MobilisationTapCommand =>
            _mobilisationTapCommand ??
                (_mobilisationTapCommand = new DelegateCommand<MobilisationGuidance>(async (obj) => await MobilisationDocumentAsync(obj)));

        private DelegateCommand _runwayTapCommand;

        public DelegateCommand RunwayTapCommand =>
            _runwayTapCommand ??
                (_runwayTapCommand = new DelegateCommand(async () => await OpenRunway()));

        #endregion Commands

        /// <summary>
        /// Constructor will initialize the page data view model
        /// </summary>
        /// <param name="navigationService">Navigation Service</param>
        /// <param name="dialogService"> Dialog Service</param>
        /// <param name="eventAggregator">Event aggregator</param>
        /// <param name="exService">Exception Service</param>
        /// <param name="securityService">Security Service</param>
        public AcceptedNextAssignmentDetailPageViewModel(IPageDialogService dialogService, IFileDownloader downloadService, ICrewService crewService, IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator, ISettingService settingService, IContentService contentService) : base(exService, securityService, navigationService, eventAggregator)
        {
            // The constructor only stores the services. All loading happens in the navigation
            // callbacks, so the bound properties keep their defaults until OnNavigatedTo runs.
            _crewService = crewService;
            _dialogService = dialogService;
            _downloadService = downloadService;
            _settingService = settingService;
            _contentService = contentService;
        }

        /// <summary>
        /// Method is invoked when the Page is navigated to from other page,
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // The steps below run in order, and later ones overwrite earlier ones. A passed
            // assignment is set first; a fetch of the nearest accepted assignment can replace it;
            // fetches by SetId or by notification Id can replace it again. Everything after the
            // fetches works on whichever assignment is left in AcceptedNextAssignment.
            base.OnNavigatedTo(parameters);
            try
            {
                if (parameters.ContainsKey("AcceptedNextAssignmentDetailPageTitle"))
                {
                    PageTitle = parameters.GetValue<string>("AcceptedNextAssignmentDetailPageTitle");
                    // A ScheduleDetails page title gives the header NextAssignment, and any other
                    // supplied title gives Assignment. Without the parameter, Title keeps its
                    // previous value.
                    if (PageTitle == SeafarerResources.ScheduleDetails)
                    {
                        Title = SeafarerResources.NextAssignment;
                    }
                    else
                    {
                        Title = SeafarerResources.Assignment;
                    }
                }

                if (parameters.ContainsKey("IsFromNotificationMessage"))
                {
                    IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
                }

                // CBA and ShowCBA are captured from the passed assignment before any refetch,
                // because GetNearestAcceptedNextAssignment replaces AcceptedNextAssignment with
                // the service result.
                CBAFileDetails cba = null;
                bool? showCBA = false;

                if (parameters.ContainsKey("AcceptedNextAssignment"))
                {
                    AcceptedNextAssignment = parameters.GetValue<AcceptedNextAssignment>("AcceptedNextAssignment");
                    cba = AcceptedNextAssignment?.CBA;
                    showCBA = AcceptedNextAssignment?.ShowCBA;
                }

                // A refetch happens only when FetchAcceptedNextAssignment is present and true. The
                // method's boolean result is not used here.
                if ((parameters.ContainsKey("FetchAcceptedNextAssignment") && parameters.GetValue<bool>("FetchAcceptedNextAssignment")))
                {
                    await GetNearestAcceptedNextAssignment();

                    // The captured values are copied back only when the passed assignment had a
                    // CBA. With no CBA, the refetched values stand.
                    if (cba != null)
                    {
                        AcceptedNextAssignment.CBA = cba;
                        AcceptedNextAssignment.ShowCBA = showCBA;
                    }
                }

                // A SetId parameter triggers a fetch by that id, mapped into a new
                // AcceptedNextAssignment.
                if (parameters.ContainsKey(EvraTo.Mobile.Seafarer.Resources.Dictionary.NavigationParams.SetId))
                {
                    await GetNextAssignmentById(parameters.GetValue<string>(EvraTo.Mobile.Seafarer.Resources.Dictionary.NavigationParams.SetId));
                }

                // A notification launch needs both the NotificationMessage key and an Id. The
                // titles default to Assignment only when no page title was supplied earlier.
                if (parameters.ContainsKey(EvraTo.Mobile.Seafarer.Resources.Dictionary.NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
                {
                    await GetNextAssignmentById(parameters.GetValue<string>("Id"));
                    if (string.IsNullOrWhiteSpace(PageTitle))
                    {
                        PageTitle = SeafarerResources.Assignment;
                        Title = SeafarerResources.Assignment;
                    }
                }

                // Rebuilds the duration text as the start and end dates, each as a two-digit day,
                // full month name and four-digit year, joined by ' - '. A missing date adds an
                // empty string, so a missing end date leaves the start text followed by ' - '.
                AcceptedNextAssignment.ContractDuration = AcceptedNextAssignment?.StartDate?.ToString("dd MMMM yyyy") + " - " + AcceptedNextAssignment?.EndDate?.ToString("dd MMMM yyyy");

                var contractCount = 0;
                var contractFiles = new List<ContractFileDetail>();
                // Entries are copied only when the list is non-empty and its first entry has an
                // ETT_ID, and each copied entry also needs its own ETT_ID. For IDs [A, null, B]
                // the count is 2; for [null, A] nothing is copied and the count is 0.
                if (AcceptedNextAssignment?.ContractList != null && AcceptedNextAssignment.ContractList.Any()
                     && AcceptedNextAssignment?.ContractList?.FirstOrDefault()?.ETT_ID != null)
                {
                    AcceptedNextAssignment?.ContractList?.ForEach(x =>
                    {
                        if (x.ETT_ID != null)
                        {
                            contractCount++;
                            contractFiles.Add(new ContractFileDetail
                            {
                                ETT_ID = x.ETT_ID,
                                ETT_DESC = x.ETT_DESC,
                                ETT_FILENAME = x.ETT_FILENAME
                            });
                        }
                    });
                }
                //Bind the contracts (the page lists the view model's ContractList and ContractCount)
                ContractList = AcceptedNextAssignment.ContractList = contractFiles;
                // SetContractTitle uses the same count, so the title and the list visibility match
                // the bound list.
                ContractCount = contractCount;
                SetContractTitle(contractCount);
                // CheckRunway is async void and is not awaited, so the gangway check runs
                // alongside the briefing fetch below. Its exceptions are handled inside
                // CheckRunway and never reach the catch here.
                CheckRunway();


                // Briefing details are requested only when the assignment has a SetId, because
                // that id is the key sent to the service.
                if (AcceptedNextAssignment?.SetId != null)
                {
                    await GetBriefingData();
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised only while the exception is passed to the base
                // class's Exception.Error.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Method will perform the action after navigating to this page and performed only at landing
        /// </summary>
        /// <param name="parameters"> Navigation parameter</param>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // These are the resource keys the page binds to. Each one gets a value in
            // Application.Current.Resources, either a translation from the setting service or the
            // built-in SeafarerResources string of the same name.
            var keys = new List<string>
            {
                "LineUpMessage",
                "AdditionalInformation",
                "Vesseltype",
                "AcceptedDate",
                "Port",
                "Client",
                "AgentDetails",
                "JobCode",
                "CostCentre",
                "ContractDuration",
                "Error",
                "DownloadError",
                "DownloadSuccessfull",
                "ViewDocumentQuestion",
                "Yes",
                "No"
            };


            // Translations are fetched only when both language properties are stored, the language
            // is not 'en' and the variation is not 'gb'. Both tests must pass, so 'en' with any
            // variation, or any language with 'gb', uses the built-in strings.
            if (Application.Current.Properties.ContainsKey("languageKey") && Application.Current.Properties.ContainsKey("languageVariation") && Application.Current.Properties["languageKey"] as string != "en" && Application.Current.Properties["languageVariation"] as string != "gb")
            {
                var langId = Application.Current.Properties["languageKey"] as string;
                var variation = Application.Current.Properties["languageVariation"] as string;

                // Keys are sent and matched in lower case, so 'AgentDetails' is looked up as
                // 'agentdetails', while the resource entry keeps the original casing.
                var dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);

                keys.ForEach(key =>
                {

                    // The first matching entry wins. A key with no translation falls back to the
                    // built-in string for that key.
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

        /// <summary>
        /// Fetches the briefing rows for the assignment's SetId, sent as Base64 of its UTF-8 bytes
        /// (for example 'AB' is sent as 'QUI='). With no connection it shows an alert and returns.
        /// Any exception is swallowed, and BriefDetailForService keeps its previous collection in
        /// both cases.
        /// </summary>
        private async Task GetBriefingData()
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

                // The callback wraps the returned rows in a new ObservableCollection, which
                // replaces the bound collection.
                await InvokeAsync(() => _crewService.GetBriefingDetailsForService(Convert.ToBase64String(Encoding.UTF8.GetBytes(AcceptedNextAssignment.SetId)), GetCurrentCancellationToken()), result =>
                {
                    BriefDetailForService = new ObservableCollection<BriefDetail>(result);
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks the crew service for the gangway status of the current SetId and converts the
        /// returned string to an integer cast to RunwayStatus. If the result callback does not run,
        /// the initial empty string makes Convert.ToInt32 throw, and the silent catch leaves the
        /// runway properties unchanged.
        /// </summary>
        private async void CheckRunway()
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
                string isRunwayAvailable = "";
                await InvokeAsync(() => _crewService.CheckRunwayAvailability(AcceptedNextAssignment?.SetId, GetCurrentCancellationToken()), result =>
                {
                    isRunwayAvailable = result;
                });

                var status = (RunwayStatus)Convert.ToInt32(isRunwayAvailable);

                // View and Edit both mark the gangway available and differ only in text and
                // colour: green to view, red to complete. NoAccess and any unrecognised number
                // make the colour transparent and mark it unavailable, leaving RunwayText as it
                // was.
                switch (status)
                {
                    case RunwayStatus.View: RunwayText = "View Gangway"; RunwayStatusColor = Color.Green; AcceptedNextAssignment.IsRunwayAvailable = true; break;
                    case RunwayStatus.Edit: RunwayText = "Complete Your Gangway"; RunwayStatusColor = Color.Red; AcceptedNextAssignment.IsRunwayAvailable = true; break;
                    case RunwayStatus.NoAccess: RunwayStatusColor = Color.Transparent; AcceptedNextAssignment.IsRunwayAvailable = false; break;
                    default: RunwayStatusColor = Color.Transparent; AcceptedNextAssignment.IsRunwayAvailable = false; break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the runway URL and opens it in WebContentPage. Base URIs are tested in the order
        /// Development, Staging, Production, by substring match on
        /// ApiUriConstants.CurrentEnvironment. The first environment that matches and has a
        /// non-null URI wins, so a Development match with no dev URI still falls through to the
        /// Staging test. With no URL, SetId or stored user email nothing happens, and exceptions
        /// are swallowed.
        /// </summary>
        private async Task OpenRunway()
        {
            try
            {
                RunwayUri uri = null;
                Uri runwayUrl = null;
                await InvokeAsync(() => _contentService.GetRunwayBaseUri(GetCurrentCancellationToken()), data =>
                {
                    uri = data;
                });
                if (uri != null)
                {
                    if (ApiUriConstants.CurrentEnvironment.Contains(AppEnvironment.Development.ToString()) && uri.RunwayDevBaseUri != null)
                    {
                        runwayUrl = uri.RunwayDevBaseUri;
                    }
                    else if (ApiUriConstants.CurrentEnvironment.Contains(AppEnvironment.Staging.ToString()) && uri.RunwayUATBaseUri != null)
                    {
                        runwayUrl = uri.RunwayUATBaseUri;
                    }
                    else if (ApiUriConstants.CurrentEnvironment.Contains(AppEnvironment.Production.ToString()) && uri.RunwayLiveBaseUri != null)
                    {
                        runwayUrl = uri.RunwayLiveBaseUri;
                    }

                    if (runwayUrl != null)
                    {
                        var latestUserSetting = await _settingService.GetSettingForLatestUser();
                        string emailId = latestUserSetting?.SettingValue;
                        string setId = AcceptedNextAssignment?.SetId;

                        if (!string.IsNullOrWhiteSpace(setId) && !string.IsNullOrWhiteSpace(emailId))
                        {
                            // The email is encrypted with VAppCrypto.Encrypt and then URL-encoded,
                            // so characters such as '+' or '/' in the result stay intact as a
                            // query value. SetId is inserted without encoding.
                            string encodedEmail = VAppCrypto.Encrypt(emailId);
                            if (!string.IsNullOrWhiteSpace(encodedEmail) && !string.IsNullOrWhiteSpace(setId))
                            {
                                var parameters = new NavigationParameters();
                                parameters.Add("URL", $"{runwayUrl}?username={HttpUtility.UrlEncode(encodedEmail)}&setId={setId}");
                                // The page receives the address under 'URL' and the fixed title
                                // 'Runway' under 'pagetitle'.
                                parameters.Add("pagetitle", "Runway");
                                await Navigation.NavigateAsync("WebContentPage", parameters);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Method to open phone tap
        /// </summary>
        private void PhoneTap()
        {
            try
            {
                // Contact taps do nothing once App.IsSessionOut is set.
                if (App.IsSessionOut)
                    return;
                // Trimming keeps surrounding spaces out of the tel: URI. A number that Uri rejects
                // throws, and the catch reports it through Exception.Error.
                Device.OpenUri(new Uri($"tel:{AcceptedNextAssignment.CompanyTelephone.Trim()}"));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Method to open email tap
        /// </summary>
        private void EmailTap()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                // Subject and body are empty strings, so the URI is 'mailto:' plus the address
                // plus '?subject=&body='. Unlike the telephone number, the address is not trimmed.
                Device.OpenUri(new Uri($"mailto:{AcceptedNextAssignment.AgentEmail}?subject={string.Empty}&body={string.Empty}"));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// Method to get the accepted Nearest Next Assignment
        /// </summary>
        private async Task<bool> GetNearestAcceptedNextAssignment()
        {
            // Returns true when an assignment is held after the call. With no connection it shows
            // an alert and returns false without touching AcceptedNextAssignment. Otherwise the
            // callback's result replaces the current assignment.
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // Busy disables the Busy-observing commands while the request runs.
                Busy = true;
                await InvokeAsync(() => _crewService.GetNearestAcceptedNextAssignment(GetCurrentCancellationToken()), (result) =>
                {
                    AcceptedNextAssignment = result;
                });

                if (AcceptedNextAssignment != null)
                {
                    if (!string.IsNullOrWhiteSpace(AcceptedNextAssignment.LineUpComment))
                    {
                        //to fix trim error
                        AcceptedNextAssignment.LineUpComment = AcceptedNextAssignment.LineUpComment.Trim();
                    }
                    // ShowAttachmentCount is derived here, not taken from the service: any
                    // non-zero AttachmentCount turns it on.
                    AcceptedNextAssignment.ShowAttachmentCount = AcceptedNextAssignment.AttachmentCount != 0;
                }

                return AcceptedNextAssignment != null;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Method to get the next assignment by id
        /// </summary>
        private async Task<bool> GetNextAssignmentById(string Id)
        {
            // Fetches an Assignment by id and converts it with MappedAcceptedNextAssignment. When
            // no assignment comes back, the current AcceptedNextAssignment is kept, so the
            // returned flag then reflects whatever was already loaded.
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

                Assignment assignment = null;
                await InvokeAsync(() => _crewService.GetNextAssignmentById(Id, GetCurrentCancellationToken()), (result) =>
                {
                    assignment = result;
                });

                if (assignment != null)
                {
                    AcceptedNextAssignment = MappedAcceptedNextAssignment(assignment);
                    if (!string.IsNullOrWhiteSpace(AcceptedNextAssignment.LineUpComment))
                    {
                        //to fix trim error
                        AcceptedNextAssignment.LineUpComment = AcceptedNextAssignment.LineUpComment.Trim();
                    }

                    AcceptedNextAssignment.ShowAttachmentCount = AcceptedNextAssignment.AttachmentCount != 0;
                }

                return AcceptedNextAssignment != null;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// With at least one contract, the title is Contract and the list is shown. With none, the
        /// list is hidden and the title depends on the FriendStatus application property: 'onboard'
        /// in any letter case gives MissingContract, and anything else, including a missing
        /// property, gives AwaitingContract.
        /// </summary>
        private void SetContractTitle(int count)
        {
            if (count > 0)
            {
                ContractTitle = SeafarerResources.Contract;
                ShowContractList = true;
            }
            else
            {
                ShowContractList = false;
                var status = (Application.Current.Properties.ContainsKey("FriendStatus") ? Application.Current.Properties["FriendStatus"] as string : string.Empty);
                if (status?.ToLower() == "onboard")
                {
                    ContractTitle = SeafarerResources.MissingContract;
                }
                else
                {
                    ContractTitle = SeafarerResources.AwaitingContract;
                }
            }
        }

        /// <summary>
        /// Copies an Assignment field by field into a new AcceptedNextAssignment and derives
        /// StartIn and ContractDuration.
        /// </summary>
        private AcceptedNextAssignment MappedAcceptedNextAssignment(Assignment assignment)
        {
            // StartIn counts whole days from today's midnight to StartDate, truncated toward zero.
            // A start 10 days ahead at 18:00 is 10.75 days and gives 10, and a past start gives a
            // negative number. ContractDuration uses the same format that OnNavigatedTo applies
            // again later.
            return new AcceptedNextAssignment()
            {
                AcceptedDate = assignment.ResponseDate,
                AttachmentCount = assignment.AttachmentCount,
                AdditionalInfo = assignment.AssignmentNotificationNotes,
                ClientName = assignment.VesselClient,
                EndDate = assignment.EndDate,
                RankDescription = assignment.RankDescription,
                StartDate = assignment.StartDate,
                StartIn = (assignment.StartDate - DateTime.Now.Date).Days,
                VesId = assignment.VesselId,
                VesselName = assignment.VesselName,
                VesselType = assignment.VesselType,
                AgentName = assignment.AgentName,
                AgentEmail = assignment.AgentEmail,
                CompanyTelephone = assignment.CompanyTelephone,
                EmbarkationPortName = assignment.EmbarkationPortName,
                LineUpComment = assignment.LineUpComment,
                SetId = assignment.SetId,
                ContractList = assignment.ContractList,
                ContractCount = assignment.ContractCount,
                SVL_JobCode = assignment.SVL_JobCode,
                SVL_CostCentre = assignment.SVL_CostCentre,
                ContractDuration = assignment.StartDate.ToString("dd MMMM yyyy") + " - " + assignment.EndDate.ToString("dd MMMM yyyy"),
                MobilisationGuidance = assignment.MobilisationGuidance,
                LetterOfGuaranteeId = assignment.LetterOfGuaranteeId,
                CBA = assignment.CBA,
                ShowCBA = assignment.ShowCBA
            };
        }

        private void ShowAndCollapseContractList()
        {
        }

        /// <summary>
        /// Downloads one contract by its file name, saves it through the file downloader, and then
        /// either asks whether to view it (isDownload true) or opens it directly. When not yet
        /// granted, storage permission is requested on Android and photos permission on iOS, and
        /// the code then goes on to the download. A null file name shows the DownloadError alert; a
        /// blank save path or a null stream sets the status properties instead.
        /// </summary>
        private async Task DownloadContract(ContractFileDetail fileDetail, bool isDownload)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (Device.RuntimePlatform == "Android")
                {
                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (storagePermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    }
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    var photosPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                    if (photosPermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos);
                    }
                }
                Busy = true;
                // The contract's file name is both the download key and the saved name, so a null
                // name stops here with an alert.
                if (fileDetail.ETT_FILENAME != null)
                {
                    await InvokeAsync(() => _crewService.DownloadContract(GetCurrentCancellationToken(), fileDetail.ETT_FILENAME, AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()), result =>
                    {
                        DownloadedFile = result;
                    });
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("DownloadError"), "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DownloadedFile != null)
                {
                    // The using block disposes the stream once the downloader has finished with
                    // it, whether saving worked or not.
                    using (var fileToProcess = DownloadedFile)
                    {
                        Busy = true;

                        // The downloader gets the file name and the extension as Path.GetExtension
                        // returns it, with its leading dot ('contract.pdf' gives '.pdf'). A blank
                        // returned path is treated as a failed save.
                        var filedownloaded = await _downloadService.DownloadFile(fileToProcess, fileDetail.ETT_FILENAME, Path.GetExtension(fileDetail.ETT_FILENAME));
                        Busy = false;
                        if (!String.IsNullOrWhiteSpace(filedownloaded))
                        {
                            bool result = false;
                            // isDownload true asks a Yes/No question before opening the file;
                            // false opens the saved file at once.
                            if (isDownload)
                            {
                                result = await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("DownloadSuccessfull"), GetDynamicStringByKey("ViewDocumentQuestion"), GetDynamicStringByKey("Yes"), GetDynamicStringByKey("No"));
                            }
                            else
                            {
                                result = true;
                            }

                            if (result)
                            {
                                OpenFile(filedownloaded);
                            }
                        }
                        else
                        {
                            // Failure is reported through the inherited status properties:
                            // DownloadFailure when saving gave no path, DownloadFileUnavailable
                            // (below) when no stream arrived.
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = SeafarerResources.DownloadFailure;
                        }
                    }
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.DownloadFileUnavailable;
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
                // Busy is cleared on every exit, including early returns and exceptions, which
                // re-enables the Busy-observing commands.
                Busy = false;
            }
        }

        /// <summary>
        /// Downloads a CBA or letter-of-guarantee attachment by id, with the same connection,
        /// permission, save and open steps as DownloadContract.
        /// </summary>
        private async Task DownloadFile(bool isDownload, string id)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return;
                }
                if (Device.RuntimePlatform == "Android")
                {
                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (storagePermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    }
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    var photosPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
                    if (photosPermission != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos);
                    }
                }
                Busy = true;
                // The request is made when the assignment has either a CBA or a
                // letter-of-guarantee id. The id argument itself is passed to the service as
                // given.
                if (AcceptedNextAssignment?.CBA != null || AcceptedNextAssignment?.LetterOfGuaranteeId != null)
                {
                    await InvokeAsync(() => _crewService.DownloadAttachment(GetCurrentCancellationToken(), id, AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()), result =>
                    {
                        DownloadedFile = result;
                    });
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("DownloadError"), "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DownloadedFile != null)
                {
                    using (var fileToProcess = DownloadedFile)
                    {
                        Busy = true;

                        string filedownloaded = null;
                        // The saved name depends on which document the id matches. The CBA keeps
                        // its own file name; the letter of guarantee is saved as 'Letter of
                        // guarantee' plus the id plus '.pdf' (id '42' gives 'Letter of
                        // guarantee42.pdf', with 'pdf' passed as the extension without a dot). If
                        // the id matches both, the second save's path is used; if it matches
                        // neither, the path stays null and DownloadFailure is shown.
                        if (AcceptedNextAssignment?.CBA != null && AcceptedNextAssignment?.CBA.ETT_ID == id)
                        {
                            filedownloaded = await _downloadService.DownloadFile(fileToProcess, AcceptedNextAssignment.CBA.ETT_FILENAME, Path.GetExtension(AcceptedNextAssignment.CBA.ETT_FILENAME));
                        }

                        if (AcceptedNextAssignment?.LetterOfGuaranteeId != null && AcceptedNextAssignment?.LetterOfGuaranteeId == id)
                        {
                            filedownloaded = await _downloadService.DownloadFile(fileToProcess, "Letter of guarantee" + (id + ".pdf"), "pdf");
                        }

                        Busy = false;
                        if (!String.IsNullOrWhiteSpace(filedownloaded))
                        {
                            bool result = false;
                            if (isDownload)
                            {
                                result = await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("DownloadSuccessfull"), GetDynamicStringByKey("ViewDocumentQuestion"), GetDynamicStringByKey("Yes"), GetDynamicStringByKey("No"));
                            }
                            else
                            {
                                result = true;
                            }

                            if (result)
                            {
                                OpenFile(filedownloaded);
                            }
                        }
                        else
                        {
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = SeafarerResources.DownloadFailure;
                        }
                    }
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.DownloadFileUnavailable;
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
                Busy = false;
            }
        }

        /// <summary>
        /// Maps the saved file's extension to a MIME type through FileExtensionString, then has the
        /// downloader display the file with that type.
        /// </summary>
        private void OpenFile(string filepath)
        {
            var ext = String.Empty;
            ext = FileExtensionString.GetMimeTypeForExtension(Path.GetExtension(filepath));
            _downloadService.ShowMediaFile(filepath, ext);
        }

        /// <summary>
        /// Copies the guidance item into a CrwContentManagementData and navigates to
        /// CmsContentDetailsPage, passing it under 'CmsMenuItem' with the fixed title 'Mobilisation
        /// Guidance'. A null item does nothing, and a null Summary leaves the content's Summary
        /// unset.
        /// </summary>
        private async Task MobilisationDocumentAsync(MobilisationGuidance mobilisationGuidance)
        {
            if (mobilisationGuidance != null)
            {
                var contentManagementData = new CrwContentManagementData();
                contentManagementData.Id = mobilisationGuidance.Id;
                contentManagementData.CmsId = mobilisationGuidance.CmsId;
                contentManagementData.CdnHash = mobilisationGuidance.CdnHash;
                contentManagementData.StartDate = mobilisationGuidance.StartDate;
                contentManagementData.Token = mobilisationGuidance.Token;
                contentManagementData.EndDate = mobilisationGuidance.EndDate;
                if (mobilisationGuidance.Summary != null)
                {
                    contentManagementData.Summary = new CmsSummary();
                    contentManagementData.Summary.Title = mobilisationGuidance.Summary.Title;
                    contentManagementData.Summary.Summary = mobilisationGuidance.Summary.summary;
                    contentManagementData.Summary.ImageUri = mobilisationGuidance.Summary.ImageUri;
                }

                NavigationParameters param = new NavigationParameters();
                param.Add("CmsMenuItem", contentManagementData);
                param.Add("PageTitle", "Mobilisation Guidance");
                await Navigation.NavigateAsync("CmsContentDetailsPage", param);
            }
        }
    }
}
