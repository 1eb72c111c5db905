/*
 * Drives a page that shows either a signed-in web session for the VLoyalty site or HTML built from
 * CMS content, with a terms-and-conditions overlay in between. On navigation, an "isregistered"
 * parameter chooses between going straight to GoToVLoyaltySite and SetStoryBlok, which asks the
 * crew service for access status and picks one of three CMS page names. GoToVLoyaltySite first
 * loads the CMS terms, compares their version with the one the crew last accepted, and opens the
 * overlay when no record exists or the versions differ; otherwise it requests a session URL.
 * Signing posts an acceptance record with device metadata, and closing the resulting status banner
 * either retries the URL request or reopens the overlay. CMS content arrives as JSON, is flattened
 * to HTML by RenderPage, and is placed in TermsHtmlSource or VLoyaltyStory depending on the
 * caller.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Bindable state and commands for the VLoyalty page; the page reads the flags below to choose
    /// between the web session, the CMS story, and the terms overlay.
    /// </summary>
    public class VLoyaltyPageViewModel : SeafarerBaseViewModel
    {
        #region Property
        private readonly ICrewService _crewService;
        private readonly ISettingService _settingService;
        private IPageDialogService _dialogService;
        private readonly IContentService _contentService;
        /// <summary>
        /// Last CMS terms that were fetched successfully. Its Version is sent when checking
        /// acceptance and is also written into a signed record, so GoToVLoyaltySite must have
        /// loaded it before SignTermsAndCondition runs.
        /// </summary>
        private TermsAndConditionsCMS _termsAndConditionsCMS;
        public TermsAndConditionsCMS TermsAndConditionsCMS
        {
            get => _termsAndConditionsCMS;
            set
            {
                SetProperty(ref _termsAndConditionsCMS, value);
            }
        }
        /// <summary>
        /// Filled from the client company by both GoToVLoyaltySite and
        /// GetVLoyaltyTermsAndConditionsContent; it is sent with the terms lookup and stored on a
        /// signed record.
        /// </summary>
        private string _companyId;
        public string CompanyId
        {
            get => _companyId;
            set
            {
                SetProperty(ref _companyId, value);
            }
        }
        /// <summary>
        /// Reset to true at the start of each navigation, then overwritten by the "isregistered"
        /// parameter or by SetStoryBlok.
        /// </summary>
        private bool _isUserRegistered;
        public bool IsUserRegistered
        {
            get => _isUserRegistered;
            set
            {
                SetProperty(ref _isUserRegistered, value);
            }
        }

        /// <summary>
        /// Set only by SetStoryBlok: true for the registered and join-now pages, false for the
        /// learn-more page.
        /// </summary>
        private bool _showVLoyaltySiteButton;

        public bool ShowVLoyaltySiteButton
        {
            get => _showVLoyaltySiteButton;
            set
            {
                SetProperty(ref _showVLoyaltySiteButton, value);
            }
        }

        /// <summary>
        /// Visibility of the terms overlay. It is cleared on navigation and raised when acceptance
        /// is missing or out of date, or after a failed signing banner is closed.
        /// </summary>
        private bool _showTermsAndCondition;

        public bool ShowTermsAndCondition
        {
            get => _showTermsAndCondition;
            set
            {
                SetProperty(ref _showTermsAndCondition, value);
            }
        }

        /// <summary>
        /// Checkbox state on the overlay; SignTermsAndCondition refuses to send anything while this
        /// is false.
        /// </summary>
        private bool _isTermsAndConditionChecked;

        public bool IsTermsAndConditionChecked
        {
            get => _isTermsAndConditionChecked;
            set
            {
                SetProperty(ref _isTermsAndConditionChecked, value);
            }
        }

        private string _termsAndConditionVersion;

        public string TermsAndConditionVersion
        {
            get => _termsAndConditionVersion;
            set
            {
                SetProperty(ref _termsAndConditionVersion, value);
            }
        }

        /// <summary>
        /// False while OnNavigatedTo loads content and true afterwards; if that load throws, it
        /// stays false.
        /// </summary>
        private bool _isLoaded;

        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                SetProperty(ref _isLoaded, value);
            }
        }

        private List<CarouselItem> _carouselList;
        public List<CarouselItem> CarouselList
        {
            get => _carouselList;
            set
            {
                SetProperty(ref _carouselList, value);
            }
        }

        /// <summary>
        /// Set to true only when a session URL with a non-blank SessionUri is received.
        /// </summary>
        private bool _showWebview;
        public bool ShowWebview
        {
            get => _showWebview;
            set
            {
                SetProperty(ref _showWebview, value);
            }
        }

        private VLoyaltyUrlResponse _VLoyaltyUrl;

        public VLoyaltyUrlResponse VLoyaltyUrl
        {
            get => _VLoyaltyUrl;
            set
            {
                SetProperty(ref _VLoyaltyUrl, value);
            }
        }

        /// <summary>
        /// HTML built from a non-terms CMS page (registered, join-now or learn-more).
        /// </summary>
        private WebViewSource _VLoyaltyStory;

        public WebViewSource VLoyaltyStory
        {
            get => _VLoyaltyStory;
            set
            {
                SetProperty(ref _VLoyaltyStory, value);
            }
        }

        private string _htmlSource;

        public string HtmlSource
        {
            get => _htmlSource;
            set
            {
                SetProperty(ref _htmlSource, value);
            }
        }

        /// <summary>
        /// HTML built from the CMS terms document and shown inside the overlay.
        /// </summary>
        private WebViewSource _termsHtmlSource;

        public WebViewSource TermsHtmlSource
        {
            get => _termsHtmlSource;
            set
            {
                SetProperty(ref _termsHtmlSource, value);
            }
        }

        /// <summary>
        /// Taken from the "VLoyaltyDisplayName" application property when present, otherwise
        /// "Loyalty".
        /// </summary>
        private string _vLoyaltyName;

        public string VLoyaltyName
        {
            get => _vLoyaltyName;
            set
            {
                SetProperty(ref _vLoyaltyName, value);
            }
        }

        #endregion

        #region Command
        private DelegateCommand _vLoyaltySignInTapCommand;
        /// <summary>
        /// Runs the full site path again, including the terms version check, rather than only
        /// opening a URL.
        /// </summary>
        public DelegateCommand VLoyaltySignInTapCommand => _vLoyaltySignInTapCommand ?? (_vLoyaltySignInTapCommand = new DelegateCommand(async () =>
        {
            await GoToVLoyaltySite();
        }));
        private DelegateCommand _signTermsAndConditionTapCommand;

        /// <summary>
        /// Only hides the overlay; the checkbox state and any acceptance record are left as they
        /// are.
        /// </summary>
        public DelegateCommand CloseTermsandConditionTapCommand => _closeTermsandConditionTapCommand ?? (_closeTermsandConditionTapCommand = new DelegateCommand(() =>
        {
            ShowTermsAndCondition = false;
        }));

        public DelegateCommand SignTermsAndConditionTapCommand => _signTermsAndConditionTapCommand ?? (_signTermsAndConditionTapCommand = new DelegateCommand(async () =>
        {
            await SignTermsAndCondition();
        }));
        private DelegateCommand<string> _openUrlTapCommand;

        /// <summary>
        /// The URL arrives as the command parameter, usually a link inside the rendered content.
        /// </summary>
        public DelegateCommand<string> OpenUrlTapCommand => _openUrlTapCommand ?? (_openUrlTapCommand = new DelegateCommand<string>(async (url) =>
        {
            await OpenURl(url);
        }));

        DelegateCommand _closeStatusCommand;
        /// <summary>
        /// Disabled while Busy; ObservesProperty makes the command re-evaluate CanExecute each time
        /// Busy changes.
        /// </summary>
        public DelegateCommand CloseStatusCommand =>
            _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () =>
            {
                await CloseStatusCommandAction();
            }, () => !Busy).ObservesProperty(() => Busy));

        DelegateCommand _closeTermsandConditionTapCommand;

        DelegateCommand _toggleIsCheckCommand;
        /// <summary>
        /// Guarded by Busy in the same way, so the checkbox cannot flip while CMS content is
        /// loading.
        /// </summary>
        public DelegateCommand ToggleIsCheckCommand =>
            _toggleIsCheckCommand ?? (_toggleIsCheckCommand = new DelegateCommand(() =>
            {
                ToggleCheckBox();
            }, () => !Busy).ObservesProperty(() => Busy));

        #endregion

        #region Constructor
        /// <summary>
        /// The first four services go to the base view model; the crew, content, dialog and setting
        /// services are kept for the VLoyalty calls.
        /// </summary>
        public VLoyaltyPageViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator,
            ICrewService crewService, IContentService contentService, IPageDialogService pageDialogService,
            ISettingService settingService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _contentService = contentService;
            _dialogService = pageDialogService;
            _settingService = settingService;
        }
        #endregion

        #region Methods

        #region Lifecycle
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Cleared first so the overlay and checkbox from an earlier visit do not carry over.
            ShowTermsAndCondition = false;
            IsTermsAndConditionChecked = false;
            try
            {
                List<string> keys = new List<string>()
                {
                    "VLoyaltyTitle",
                    "RegisterForVLoyalty",
                    "GoToVLoyalty"
                };
                SetSelectedLanguageByKey(keys);

                // This runs after the key lookup, so a stored display name is the last value
                // written to the VLoyaltyTitle resource.
                if (Application.Current.Properties.ContainsKey("VLoyaltyDisplayName"))
                {
                    Application.Current.Resources["VLoyaltyTitle"] = Application.Current.Properties["VLoyaltyDisplayName"] as string;
                    VLoyaltyName = Application.Current.Properties["VLoyaltyDisplayName"] as string;
                }
                else
                {
                    VLoyaltyName = "Loyalty";
                }

                // Registration is assumed until a parameter or the server says otherwise.
                IsLoaded = false;
                IsUserRegistered = true;

                // A true "isregistered" goes straight to the site. A false value or a missing
                // parameter falls back to SetStoryBlok, which asks the server for the status.
                if (parameters.ContainsKey("isregistered"))
                {
                    IsUserRegistered = parameters.GetValue<bool>("isregistered");
                    if (IsUserRegistered)
                    {
                        await GoToVLoyaltySite();
                    }
                    else
                    {
                        await SetStoryBlok();
                    }
                }
                else
                {
                    await SetStoryBlok();
                }
                IsLoaded = true;
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// Picks a CMS page from the access response. UserRegisteredStatus 0 or 1 gives the
        /// registered page with the site button. Otherwise, when ShowVLoyaltyPanel is true,
        /// ClientDisplayStatus 0 gives the join-now page with the button and 2 gives the learn-more
        /// page without it. For example, status 3 with the panel shown and display status 2 selects
        /// learn-more. A null response or any other combination leaves the flags unchanged and
        /// passes a null page name on.
        /// </summary>
        private async Task SetStoryBlok()
        {
            VLoyaltyAccessResponse vLoyaltyAccess = null;
            string storyBlokParam = null;
            // vLoyaltyAccess stays null unless the callback assigns a result.
            await InvokeAsync(() => _crewService.GetCrewVLoyaltyAccess(false, GetCurrentCancellationToken()), result =>
            {
                vLoyaltyAccess = result;
            });
            if (vLoyaltyAccess != null && (vLoyaltyAccess.UserRegisteredStatus == 0 || vLoyaltyAccess.UserRegisteredStatus == 1))
            {
                IsUserRegistered = true;
                ShowVLoyaltySiteButton = true;
                storyBlokParam = "VLoyaltyRegisteredPage";
            }
            else
            {
                if (vLoyaltyAccess != null && vLoyaltyAccess.ShowVLoyaltyPanel && vLoyaltyAccess.ClientDisplayStatus == 0)
                {
                    IsUserRegistered = false;
                    ShowVLoyaltySiteButton = true;
                    storyBlokParam = "VLoyaltyJoinNowPage";
                }
                else
                {
                    if (vLoyaltyAccess != null && vLoyaltyAccess.ShowVLoyaltyPanel && vLoyaltyAccess.ClientDisplayStatus == 2)
                    {
                        IsUserRegistered = false;
                        ShowVLoyaltySiteButton = false;
                        storyBlokParam = "VLoyaltyLearnMorePage";
                    }
                }
            }
            // SetStoryBlok never calls GoToVLoyaltySite, so when GoToVLoyaltySite falls back to
            // this method the two cannot loop.
            await GetVLoyaltyRegistrationContent(storyBlokParam);
        }

        /// <summary>
        /// Loads the CMS terms first so that TermsAndConditionsCMS.Version is current before the
        /// acceptance lookup sends it. A session URL is requested only after the stored acceptance
        /// matches.
        /// </summary>
        private async Task GoToVLoyaltySite()
        {
            await GetVLoyaltyTermsAndConditionsContent();
            VLoyaltyUrlResponse url = null;
            // The crew id comes from application properties and is used for both the terms lookup
            // and the URL request.
            var CrewID = Application.Current.Properties["CrewID"] as string;
            ClientCompany clientCompany = await _settingService.GetClientCompany();
            CompanyId = clientCompany?.Id;
            VloyaltyTermsAndConditions termsAndConditions = null;
            await InvokeAsync(() => _crewService.GetVloyaltyTermsAndConditions(CrewID,TermsAndConditionsCMS?.Version,CompanyId, GetCurrentCancellationToken()), result =>
            {
                termsAndConditions = result;
            });
            // No acceptance record means the overlay opens and no URL is requested.
            if(termsAndConditions == null)
            {
                ShowTermsAndCondition = true;
                return;
            }
            if(termsAndConditions != null && TermsAndConditionsCMS != null)
            {
                // For example, an accepted version "2" against CMS version "3" reopens the
                // overlay. When no CMS terms have ever loaded, this comparison is skipped and the
                // flow continues.
                if(termsAndConditions.TermsAcceptedVersion != TermsAndConditionsCMS.Version)
                {
                    ShowTermsAndCondition = true;
                    return;
                }
            }
             await InvokeAsync(() => _crewService.GetCrewVLoyaltyUrl(GetCurrentCancellationToken(),CrewID), result =>
            {
                url = result;
            });
            // A non-blank SessionUri switches to the web view. Otherwise the page falls back to
            // the CMS story chosen by SetStoryBlok.
            if ( url != null && !string.IsNullOrWhiteSpace(url?.SessionUri))
            {
                ShowWebview = true;
                VLoyaltyUrl = url;
            }
            else
            {
                await SetStoryBlok();
            }
           
        }

        /// <summary>
        /// Checks connectivity first, then the checkbox; each failure shows a dialog and stops
        /// without calling the service. IsPopUpDisplayed is raised only while the dialog is open.
        /// </summary>
        private async Task SignTermsAndCondition()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            if (!IsTermsAndConditionChecked)
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "Please tick the checkbox", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return;
            }
            VloyaltyTermsAndConditions termsAndConditionsreponse = null;
            VloyaltyTermsAndConditions termsAndConditionsrequest = new VloyaltyTermsAndConditions();
            termsAndConditionsrequest.CrewId = Application.Current.Properties["CrewID"] as string;
            // The version is taken from the last loaded CMS terms, which is the same value
            // GoToVLoyaltySite compares against, so a successful save makes that check pass next
            // time.
            termsAndConditionsrequest.TermsAcceptedVersion = TermsAndConditionsCMS?.Version;
            termsAndConditionsrequest.TermsAcceptedDate = DateTime.UtcNow;
            termsAndConditionsrequest.IsActive = true;
            termsAndConditionsrequest.Company = CompanyId;
            termsAndConditionsrequest.MetaData = new MetaData();
            // The metadata repeats the crew id and adds app, network and device details captured
            // when the record is signed.
            termsAndConditionsrequest.MetaData.CrewId = termsAndConditionsrequest.CrewId;
            termsAndConditionsrequest.MetaData.ApplicationName = AppName;
            termsAndConditionsrequest.MetaData.ApplicationVersion = AppVersionString;
            termsAndConditionsrequest.MetaData.IpAddress = GetIP();
            termsAndConditionsrequest.MetaData.DeviceInfo = GetDeviceInfo();
            termsAndConditionsrequest.MetaData.DeviceOS = GetDeviceOS();
            termsAndConditionsrequest.MetaData.RegistrationDateTimeUTC = DateTime.UtcNow;

            await InvokeAsync(() => _crewService.SaveVloyaltyTermsAndConditions(termsAndConditionsrequest, GetCurrentCancellationToken()), result =>
            {
                termsAndConditionsreponse = result;
            });
            // The banner flags set here are read by CloseStatusCommandAction: SuccessVisibility
            // true leads to the URL request, and false reopens the overlay.
            if (termsAndConditionsreponse != null && termsAndConditionsreponse.TermsAcceptedDate != null)
            {
                StatusVisibility = true;
                SuccessVisibility = true;
                UpdateFailed = false;
                StatusText = "Terms and Condition Signed Successfull";
            }
            else
            {
                StatusVisibility = true;
                SuccessVisibility = false;
                UpdateFailed = true;
                StatusText = "Error Try Again";
            }
        }

        /// <summary>
        /// Null or blank input does nothing. UriBuilder gives a string without a scheme the http
        /// scheme before the system browser opens it.
        /// </summary>
        private async Task OpenURl(string url)
        {
            if (url!= null && !string.IsNullOrWhiteSpace(url))
            {
                var Url = new UriBuilder(url).Uri;
                await Browser.OpenAsync(Url);
            }
            
        }

        /// <summary>
        /// Fetches the "voyage" terms for the current company and renders them into
        /// TermsHtmlSource. Without a connection it shows a dialog and returns normally, so
        /// GoToVLoyaltySite continues with whatever TermsAndConditionsCMS already holds.
        /// </summary>
        private async Task GetVLoyaltyTermsAndConditionsContent()
        {
            TermsAndConditionsCMS cmsresult = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            ClientCompany clientCompany = await _settingService.GetClientCompany();
            CompanyId = clientCompany?.Id;
            await InvokeAsync(() => _contentService.GetTermsAndConditionsCMS("voyage", CompanyId, GetCurrentCancellationToken()), result =>
            {
                cmsresult = result;
            });
            // A null result leaves the previous TermsAndConditionsCMS in place.
            if(cmsresult != null)
            {
                TermsAndConditionsCMS = cmsresult;
                await GetVLoyaltyRegistrationDetails(cmsresult.CmsId, cmsresult.Token, cmsresult.CdnHash, true);
            }
        }

        /// <summary>
        /// Looks up the CMS guidance entry for the given page name and renders its content into
        /// VLoyaltyStory, because fromTerms is false.
        /// </summary>
        private async Task GetVLoyaltyRegistrationContent(string pageName)
        {
            CmsGuidance cmsresult = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            await InvokeAsync(() => _contentService.GetHelpCMSGuidance(pageName, GetCurrentCancellationToken()), result =>
            {
                cmsresult = result;
            });
            if (cmsresult != null)
            {
                await GetVLoyaltyRegistrationDetails(cmsresult.CmsId, cmsresult.Token, cmsresult.CdnHash, false);
            }
        }

        /// <summary>
        /// Shared by both content paths. It fetches the raw CMS JSON with the id, token and hash
        /// from the earlier lookup and renders it. It returns true only when non-blank content was
        /// rendered; both callers ignore the result.
        /// </summary>
        private async Task<bool> GetVLoyaltyRegistrationDetails(string CmsId, string Token, string CdnHash,bool fromTerms)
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
                // Busy disables the close-status and checkbox commands until the finally block
                // clears it. The finally block also runs on the early offline return above.
                Busy = true;
                string CmsDetails = null;
                await InvokeAsync(() => _contentService.GetCmsDetails(CmsId, Token, CdnHash, GetCurrentCancellationToken()), result =>
                {
                    CmsDetails = result;
                });
                if (CmsDetails.IsNotNullOrWhiteSpace())
                {
                    RenderPage(CmsDetails,fromTerms);
                    return true;
                }
                return false;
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
        }

        /// <summary>
        /// Expects the JSON to contain a story.content.body array. Each element becomes a
        /// CmsContent whose ten fields are null when their key is absent, and the HTML from each
        /// item's GetHtml is appended in array order. For example, a body with a heading item and
        /// an image item yields the heading's HTML followed by the image's, inside one div with
        /// class 'box'. A missing story, content or body key throws, and the caller catches it.
        /// </summary>
        private void RenderPage(string contentCMS, bool fromTerms)
        {
            JObject content = JObject.Parse(contentCMS);

            var component = ((JArray)content["story"]["content"]["body"]).Children().ToList();
            string stringbody = string.Empty;
            foreach (var item in component)
            {
                CmsContent json = new CmsContent
                {
                    text = item["text"]?.ToString(),
                    type = item["type"]?.ToString(),
                    strong = item["strong"]?.ToString(),
                    component = item["component"]?.ToString(),
                    image = item["image"]?.ToString(),
                    style = item["style"]?.ToString(),
                    height = item["height"]?.ToString(),
                    alt_text = item["alt_text"]?.ToString(),
                    video = item["video"]?.ToString(),
                    link = item["link"]?.ToString()
                };
                stringbody = stringbody + json.GetHtml();
            }
            // Both branches build the same page shell around the same body and style; only the
            // target property differs.
            if (fromTerms)
            {
                TermsHtmlSource = new HtmlWebViewSource
                {
                    Html = "<!DOCTYPE html>" +
                "<html lang='en' xmlns='http://www.w3.org/1999/xhtml'>" +
                "<head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'>" +
                "<title></title><style>  " + HtmlStyleContant.CampaignStyle +
                 "</style></head>" +
                 "<body><div class='box'>" + stringbody +
                "</div></body></html>"
                };
            }
            else
            {
                VLoyaltyStory = new HtmlWebViewSource
                {
                    Html = "<!DOCTYPE html>" +
                "<html lang='en' xmlns='http://www.w3.org/1999/xhtml'>" +
                "<head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'>" +
                "<title></title><style>  " + HtmlStyleContant.CampaignStyle +
                 "</style></head>" +
                 "<body><div class='box'>" + stringbody +
                "</div></body></html>"
                };
            }
        }

        private void ToggleCheckBox()
        {
            IsTermsAndConditionChecked = !IsTermsAndConditionChecked;
        }

        /// <summary>
        /// Hides the banner, then acts on the last signing result. After success it hides the
        /// overlay and requests the session URL without checking the terms again, falling back to
        /// the CMS story when no URL comes back. After failure it reopens the overlay so the user
        /// can sign again.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                StatusVisibility = false;
                if (SuccessVisibility)
                {
                    ShowTermsAndCondition = false;
                    VLoyaltyUrlResponse url = null;
                    var CrewID = Application.Current.Properties["CrewID"] as string;
                    await InvokeAsync(() => _crewService.GetCrewVLoyaltyUrl(GetCurrentCancellationToken(), CrewID), result =>
                    {
                        url = result;
                    });
                    // Same test as in GoToVLoyaltySite: only a non-blank SessionUri opens the web
                    // view.
                    if ( url != null && !string.IsNullOrWhiteSpace(url?.SessionUri))
                    {
                        ShowWebview = true;
                        VLoyaltyUrl = url;
                    }
                    else
                    {
                        await SetStoryBlok();
                    }

                }
                else
                {
                    ShowTermsAndCondition = true;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        #endregion

        #endregion
    }
}
