/*
 * Backs a login screen: it checks the entered email and password, opens a session through the
 * inherited Security service, and on success persists tokens, preferences and an encrypted login
 * key through the settings service, then registers for push notifications, refreshes client
 * branding and runs the terms and data consent check. When the page is navigated to, it applies
 * the locally saved branding, prefills the last user unless office mode is on, and may offer a
 * biometric prompt. A successful prompt decrypts the stored key into Pwd and then follows the same
 * NewSession path as the login button. The settings service is the shared persistent store between
 * these steps. Separate popups show a help message and a QR code built from saved crew settings.
 */
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Services.Services;
using Prism.Navigation;
using Prism.Commands;
using Prism.Services;
using Prism.Events;
using Prism;
using EvraTo.Mobile.Seafarer.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Data;
using System.Linq;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System;
using Microsoft.AppCenter;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.Models.Enums;
using System.Text;
using Behaviors;
using Rg.Plugins.Popup.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Holds the bindings for the login page. Most commands here are created with a can-execute of
    /// !Busy and re-evaluated whenever Busy changes, so they are disabled while an inherited
    /// operation runs.
    /// </summary>
    public class LoginSeafarerPageViewModel : SeafarerBaseViewModel
    {
        #region Global Variables

        /// <summary>
        /// _email and _password back Uid and Pwd. NewSession reads these fields directly: it trims
        /// them for authentication, but stores _email untrimmed as the emailName setting and in
        /// application properties.
        /// </summary>
        private string _email;
        private string _password;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;

        readonly IEventAggregator _eventAggregator;
        readonly IAppSettings _appSettings;
        private readonly INotificationService _notificationService;
        private readonly INotificationManager _notificationManager;
        private readonly IBiometric _biometric;
        private readonly IStatusBar _statusBar;
        private DataConsentResponse _dataConsentResponse;
        private TermsConditionsResponse _termsConditionsResponse;
        private AppSummaryResponse _appSummaryResponse;
        /// <summary>
        /// Set on the first OnNavigatedTo so the navigation stack is cleared only once per
        /// instance, not every time the page becomes active again.
        /// </summary>
        bool _isStackClearingStarted = false;
        private string _selectedEnv;
        private OfficeMode _officeModeSettings;
        private ICrewService _crewService;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the dependencies and creates the two navigation commands; all loading
        /// happens in OnNavigatingTo. Unlike the lazily built commands below, these two have no
        /// can-execute check, so they stay enabled while Busy is set.
        /// </summary>
        public LoginSeafarerPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex,
                                          IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting,
                                          IAppSettings appSettings, INotificationService notificationService, IBiometric biometric,
                                          INotificationManager notificationManager, ICrewService crewService, IStatusBar statusBar)
            : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _notificationService = notificationService;
            _biometric = biometric;
            _notificationManager = notificationManager;
            _crewService = crewService;
            _statusBar = statusBar;

            ForgotPasswordCommand = new DelegateCommand(async () => await ForgotPasswordAction());
            CreateAccountCommand = new DelegateCommand(async () => await CreateAccountAction());

        }
        #endregion

        #region Delegate Commands

        private DelegateCommand _forgotPasswordCommand;
        public DelegateCommand ForgotPasswordCommand
        {
            get { return _forgotPasswordCommand; }
            set { _forgotPasswordCommand = value; }
        }

        private DelegateCommand _createAccountCommand;
        public DelegateCommand CreateAccountCommand
        {
            get { return _createAccountCommand; }
            set { _createAccountCommand = value; }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Bound to the email entry. OnNavigatingTo prefills it with the last user's value unless
        /// office mode is on, and FingerPrintAuthenticate passes it, trimmed, when decrypting the
        /// stored login key.
        /// </summary>
        public string Uid
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        /// <summary>
        /// Filled either by the user or by a successful biometric check, which decrypts the stored
        /// key into it before calling NewSession.
        /// </summary>
        public string Pwd
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        public string SelectedEnv
        {
            get { return _selectedEnv; }
            set { SetProperty(ref _selectedEnv, value); }
        }

        /// <summary>
        /// Loaded on navigation and again after login; when its OfficeModeValue is true, the page
        /// starts with an empty Uid and no biometric prompt.
        /// </summary>
        public OfficeMode OfficeModeSettings
        {
            get { return _officeModeSettings; }
            set { SetProperty(ref _officeModeSettings, value); }
        }
        public string AppVersion
        {
            get
            {
                return App.AppVersion;
            }
        }
        public bool IsDevelopmentPackageName
        {
            get
            {
                return App.IsDevelopmentPackage;
            }
        }

        #endregion

        #region Client Branding

        /// <summary>
        /// True only when the bundled logo is shown, which happens when there is no client record
        /// or the record has no logo link; a client logo hides the app name.
        /// </summary>
        private bool showAppLogoName = false;
        public bool ShowAppLogoName
        {
            get
            {
                return showAppLogoName;
            }
            set
            {
                SetProperty(ref showAppLogoName, value);
            }
        }

        private Color backGroundColor = Color.FromHex("#052E2B");
        public Color BackGroundColor
        {
            get
            {
                return backGroundColor;
            }
            set
            {
                SetProperty(ref backGroundColor, value);
            }
        }

        /// <summary>
        /// Margin around the background image: 0 when a client image is used and 400 with the
        /// bundled image. The initial 10 applies only until InitilizeClientBranding runs.
        /// </summary>
        private int backGroundImageMargin = 10;
        public int BackGroundImageMargin
        {
            get
            {
                return backGroundImageMargin;
            }
            set
            {
                SetProperty(ref backGroundImageMargin, value);
            }
        }

        private ImageSource backgroundImageSource;
        public ImageSource BackgroundImageSource
        {
            get
            {
                return backgroundImageSource;
            }
            set
            {
                SetProperty(ref backgroundImageSource, value);
            }
        }

        private ImageSource logoImageSource;
        public ImageSource LogoImageSource
        {
            get
            {
                return logoImageSource;
            }
            set
            {
                SetProperty(ref logoImageSource, value);
            }
        }

        /// <summary>
        /// Width and height are strings because a client's values are copied as text from the
        /// branding data. "1" holds only until branding is applied; the bundled logo uses 212 by
        /// 160.
        /// </summary>
        private string logoImageWidth = "1";
        public string LogoImageWidth
        {
            get
            {
                return logoImageWidth;
            }
            set
            {
                SetProperty(ref logoImageWidth, value);
            }
        }

        private string logoImageHeight = "1";
        public string LogoImageHeight
        {
            get
            {
                return logoImageHeight;
            }
            set
            {
                SetProperty(ref logoImageHeight, value);
            }
        }

        #endregion

        #region Welcome Message
        /// <summary>
        /// Formatted from SeafarerResources.WelcomeMsg with the client name, or with the app name
        /// when there is no client record or its name is blank.
        /// </summary>
        private string _welcomeMessage;
        public string WelcomeMessage
        {
            get
            {
                return _welcomeMessage;
            }
            set
            {
                SetProperty(ref _welcomeMessage, value);
            }
        }

        #endregion Properties

        #region Need Help Section

        private bool _showNeedHelp;
        public bool ShowNeedHelp
        {
            get
            {
                return _showNeedHelp;
            }
            set
            {
                SetProperty(ref _showNeedHelp, value);
            }
        }
        private DelegateCommand _NeedHelpCommand;
        /// <summary>
        /// Built lazily on first read; ObservesProperty re-runs the !Busy check whenever Busy
        /// changes, so the button disables during a login.
        /// </summary>
        public DelegateCommand NeedHelpCommand => _NeedHelpCommand ?? (_NeedHelpCommand = new DelegateCommand(NavigateToConatctUs, () => !Busy).ObservesProperty(() => this.Busy));

        private DelegateCommand _closeNeedHekpPopUpCommand;
        public DelegateCommand CloseNeedHekpPopUpCommand => _closeNeedHekpPopUpCommand ?? (_closeNeedHekpPopUpCommand = new DelegateCommand(ClosePolicyPopup));

        #endregion

        #region QR Code Section

        private bool _showQrCode;
        public bool ShowQrCode
        {
            get
            {
                return _showQrCode;
            }
            set
            {
                SetProperty(ref _showQrCode, value);
            }
        }

        private string _qrData;
        public string QrData
        {
            get
            {
                return _qrData;
            }
            set
            {
                SetProperty(ref _qrData, value);
            }
        }

        private DelegateCommand _qrCodeCommand;
        /// <summary>
        /// Builds the QR payload from saved settings before the popup opens; disabled while Busy,
        /// like the help and login commands.
        /// </summary>
        public DelegateCommand QrCodeCommand => _qrCodeCommand ?? (_qrCodeCommand = new DelegateCommand(async () => await ShowQrCodePopup(), () => !Busy).ObservesProperty(() => this.Busy));

        private DelegateCommand _goToSafetyObservationPageCommand;
        /// <summary>
        /// Opens the safety concern page from the page library, passing FromLogin = true.
        /// </summary>
        public DelegateCommand GoToSafetyObservationPageCommand => _goToSafetyObservationPageCommand ?? (_goToSafetyObservationPageCommand = new DelegateCommand(async () => await NavigateToSafetyObservationPage(), () => !Busy).ObservesProperty(() => this.Busy));

        private DelegateCommand _closeQrCodePopUpCommand;
        public DelegateCommand CloseQRCodePopUpCommand => _closeQrCodePopUpCommand ?? (_closeQrCodePopUpCommand = new DelegateCommand(CloseQrCodePopup));

        #endregion

        #region Toggle Password Visibility

        /// <summary>
        /// True means the entry masks its text. OnNavigatingTo sets it to true on every arrival, so
        /// the password starts hidden each time.
        /// </summary>
        private bool _isPassword;
        public bool IsPassword
        {
            get
            {
                return _isPassword;
            }
            set
            {
                SetProperty(ref _isPassword, value);
            }
        }

        private DelegateCommand _setPasswordvisibility;
        public DelegateCommand SetPasswordvisibility => _setPasswordvisibility ?? (_setPasswordvisibility = new DelegateCommand(TogglePasswordVisibility));


        private Color _showPasswordIcon;
        public Color ShowPasswordIcon
        {
            get
            {
                return _showPasswordIcon;
            }
            set
            {
                SetProperty(ref _showPasswordIcon, value);
            }
        }

        #endregion

        #region Login Command Section

        private DelegateCommand _loginCommand;
        /// <summary>
        /// The login button and the biometric path both end in NewSession; only the button is gated
        /// by Busy.
        /// </summary>
        public DelegateCommand LoginCommand => _loginCommand ?? (_loginCommand = new DelegateCommand(NewSession, () => !Busy).ObservesProperty(() => this.Busy));

        #endregion

        #region Screen OnNavigate

        /// <summary>
        /// Declared async void, so navigation does not wait for the awaited steps below. Branding
        /// and the user prefill can arrive after the page is already showing.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            IsPassword = true;
            ShowPasswordIcon = Color.FromHex("#CDD6DB");

            #region Resource Values

            // String keys handed to SetSelectedLanguageByKey before anything else loads.
            var keys = new List<string>() {
                "AppName",
                "TitleLogIn",
                "PlaceholderEmail",
                "PlaceholderPassword",
                "ForgotPwd",
                "NeedHelp",
                "ButtonLogIn",
                "CreateAccount",
                "CantLoginSupportMessage",
                "Close"
            };
            SetSelectedLanguageByKey(keys);

            #endregion

            if (App.IsDisabled)
            {
                App.Exit();
            }

            // The help popup is reset and the status bar hidden before branding loads, so a popup
            // left open on an earlier visit starts closed.
            ShowNeedHelp = false;
            _statusBar.HideStatusBar();
            // Called without an argument, so branding comes from the locally saved client record.
            // Fresh data is fetched only after login, in GetClientBrandingData.
            await InitilizeClientBranding();
            AppSetting lastUid = await _settingService.GetSettingForLatestUser();

            // Office mode takes precedence over the remembered user. With it on, Uid is cleared
            // and no biometric login is attempted. Otherwise a stored last user prefills Uid and
            // starts FingerPrintAuthenticate, which is not awaited. With neither, Uid keeps its
            // current value.
            OfficeModeSettings = await _settingService.GetOfficeModeSettingUser();
            if (OfficeModeSettings != null && OfficeModeSettings.OfficeModeValue)
            {
                Uid = string.Empty;
            }
            else if (lastUid != null)
            {
                Uid = lastUid?.SettingValue;
                FingerPrintAuthenticate();
            }
        }

        /// <summary>
        /// Applies a client record to this page's bindings and to the app-wide branding. With an
        /// argument it uses that record, either freshly downloaded or already saved; without one it
        /// reads the saved record. Every branch sets the welcome message, background and logo, so a
        /// later call fully replaces earlier branding. Example: a record named "Alpha" with no
        /// background link but with a logo link gives a welcome containing "Alpha", the bundled
        /// background with margin 400, and the client logo at the client's size with the app name
        /// hidden.
        /// </summary>
        async Task InitilizeClientBranding(ClientCompany LocalClientBrandInfo = null)
        {
            ClientCompany ClientInfo;
            if (LocalClientBrandInfo != null)
                ClientInfo = LocalClientBrandInfo;
            else
                ClientInfo = await _settingService.GetClientCompany();

            App.IntitializeClientBranding(ClientInfo);

            if (ClientInfo != null)
            {
                ShowAppLogoName = false;
                if (ClientInfo.ClientName.IsNotNullOrWhiteSpace())
                {
                    WelcomeMessage = string.Format(SeafarerResources.WelcomeMsg, ClientInfo.ClientName);
                }
                else
                {
                    WelcomeMessage = string.Format(SeafarerResources.WelcomeMsg, SeafarerResources.AppName);
                }

                // A remote background replaces the solid color: the color becomes transparent and
                // the margin 0. The image is cached for five days.
                if (ClientInfo.ClientBackgroundImageLink.IsNotNullOrWhiteSpace())
                {
                    BackgroundImageSource = new UriImageSource
                    {
                        Uri = new System.Uri(ClientInfo.ClientBackgroundImageLink),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(5)
                    };

                    BackGroundColor = Color.Transparent;
                    BackGroundImageMargin = 0;
                }
                else
                {
                    BackgroundImageSource = new FileImageSource
                    {
                        File = "LoginNewBackground.png"
                    };

                    BackGroundColor = Color.FromHex("#052E2B");
                    BackGroundImageMargin = 400;
                }

                // Client logos use the client's own size strings. The bundled logo falls back to
                // 212 by 160 and turns the app name back on.
                if (ClientInfo.ClientLogoImageLink.IsNotNullOrWhiteSpace())
                {
                    LogoImageSource = new UriImageSource
                    {
                        Uri = new System.Uri(ClientInfo.ClientLogoImageLink),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(5)
                    };

                    LogoImageWidth = ClientInfo.ClientLogoWidth;
                    LogoImageHeight = ClientInfo.ClientLogoHeight;
                }
                else
                {
                    LogoImageSource = new FileImageSource
                    {
                        File = "SolmelixNewLogo.png"
                    };

                    ShowAppLogoName = true;
                    LogoImageWidth = "212";
                    LogoImageHeight = "160";
                }
            }
            else
            {
                // No record was passed or saved: the same defaults as the no-link branches above,
                // with the app name as welcome text.
                ShowAppLogoName = true;
                WelcomeMessage = string.Format(SeafarerResources.WelcomeMsg, SeafarerResources.AppName);

                BackgroundImageSource = new FileImageSource
                {
                    File = "LoginNewBackground.png"
                };

                BackGroundColor = Color.FromHex("#052E2B");
                BackGroundImageMargin = 400;

                LogoImageSource = new FileImageSource
                {
                    File = "SolmelixNewLogo.png"
                };

                LogoImageWidth = "212";
                LogoImageHeight = "160";
            }
        }


        /// <summary>
        /// Shows the safety observation entry only when the device is offline and the
        /// SafetyObservation setting holds a non-blank value contained in the literal "true". Any
        /// exception, such as one from the settings read, hides it.
        /// </summary>
        private async Task GetSafetyObservation()
        {
            try
            {
                var SafetyObservation = (await _settingService.GetSetting("SafetyObservation"))?.SettingValue;

                if (!IsDataConnectionEnabled() && !string.IsNullOrWhiteSpace(SafetyObservation) && "true".Contains(SafetyObservation))
                {
                    ShowSafetyObservation = true;
                }
                else
                {
                    ShowSafetyObservation = false;
                }
            }
            catch (Exception)
            {
                ShowSafetyObservation = false;
            }

        }

        /// <summary>
        /// Refreshes client branding from the server after login. Returns false without a request
        /// when offline (after an alert) or when an exception is caught, and true otherwise. The
        /// saved CMSCdnHash is compared with the server's, and only a missing local record or a
        /// different hash downloads the branding JSON, so unchanged branding costs one request. A
        /// null server record deletes the local copy. The finally clears Busy on every path,
        /// including the early offline return.
        /// </summary>
        private async Task<bool> GetClientBrandingData()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    // IsPopUpDisplayed is true only while the alert is awaited, here and around
                    // the error report in the catch.
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                var LocalClientBrandInfo = await _settingService.GetClientCompany();

                ClientCompany NewClientBrandInfo = null;
                string ClientBrandDataJson = string.Empty;

                // The callback stores the result. If the call yields nothing, NewClientBrandInfo
                // stays null and the else branch below removes the saved branding.
                await InvokeAsync(() => _crewService.GetClientBrandInfo(GetCurrentCancellationToken()), result => { NewClientBrandInfo = result; }, null, true, false);
                if (NewClientBrandInfo != null)
                {
                    if (LocalClientBrandInfo == null || LocalClientBrandInfo?.CMSCdnHash != NewClientBrandInfo.CMSCdnHash)
                    {
                        await InvokeAsync(() => _crewService.GetClientBrandData(NewClientBrandInfo.CMSBrandingId.ToString(), NewClientBrandInfo.CMSBrandingToken, GetCurrentCancellationToken()), result => { ClientBrandDataJson = result; }, null, true, false);
                        if (ClientBrandDataJson.IsNotNullOrWhiteSpace())
                        {
                            // Fields are read under story.content. The ?. guards only the last
                            // step: a missing intermediate object such as Client_Logo makes the
                            // next indexer throw, which lands in the catch, so nothing is saved
                            // and the method returns false.
                            JObject content = JObject.Parse(ClientBrandDataJson);

                            NewClientBrandInfo.ClientName = content["story"]["content"]["Name"]?.ToString();

                            NewClientBrandInfo.ClientLogoImageLink = content["story"]["content"]["Client_Logo"]["filename"]?.ToString(); ;
                            NewClientBrandInfo.ClientPrimaryColor = content["story"]["content"]["Primary_Color"]["color"]?.ToString(); ;
                            NewClientBrandInfo.ClientSecondaryColor = content["story"]["content"]["Secondary_Color"]["color"]?.ToString(); ;
                            NewClientBrandInfo.ClientBackgroundColor = content["story"]["content"]["Background_Color"]["color"]?.ToString(); ;
                            NewClientBrandInfo.ClientBackgroundImageLink = content["story"]["content"]["Background_Image"]["filename"]?.ToString();

                            NewClientBrandInfo.ClientLogoWidth = content["story"]["content"]["Client_Logo_Width"]?.ToString();
                            NewClientBrandInfo.ClientLogoHeight = content["story"]["content"]["Client_Logo_Height"]?.ToString();

                            // The record is saved even without a primary color, so the new hash is
                            // kept and the next login skips the download. The page is restyled
                            // only when a primary color is present.
                            await _settingService.SaveClientCompany(NewClientBrandInfo);

                            if (NewClientBrandInfo.ClientPrimaryColor.IsNotNullOrWhiteSpace())
                            {
                                await InitilizeClientBranding(NewClientBrandInfo);
                            }
                        }
                    }
                    else
                    {
                        // Hash unchanged: the saved record is reused, again only when it has a
                        // primary color.
                        if (LocalClientBrandInfo.ClientPrimaryColor.IsNotNullOrWhiteSpace())
                        {
                            await InitilizeClientBranding(LocalClientBrandInfo);
                        }
                    }
                }
                else
                {
                    // Only the app-wide branding is reset here; this page's bindings keep whatever
                    // InitilizeClientBranding last set.
                    await _settingService.DeleteClientCompany();
                    App.IntitializeClientBranding(null);
                }

                return true;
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

            return false;
        }


        /// <summary>
        /// Runs each time the page becomes active. The stack is cleared only on the first arrival
        /// of this instance, while ShowNeedHelp and App.IsSessionOut are reset to false on every
        /// arrival.
        /// </summary>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            ShowNeedHelp = false;
            if (!_isStackClearingStarted)
            {
                _isStackClearingStarted = true;
                ClearAllNavigationStack();
            }
            App.IsSessionOut = false;
        }

        /// <summary>
        /// Offers biometric sign-in when hardware is available, the biometric setting parses as
        /// true, Uid equals the saved last user, and an encrypted login key exists. On success it
        /// decrypts the key into Pwd and runs NewSession. A decrypt failure shows the biometric
        /// failure alert, and a failed or cancelled scan shows an alert only when the result
        /// carries an error message. As async void, callers do not wait for it, and exceptions
        /// outside the inner try are not caught here.
        /// </summary>
        private async void FingerPrintAuthenticate()
        {
            var IsBioMetricAvailable = _biometric.IsAvailable();

            if (IsBioMetricAvailable)
            {
                var UsesBiometricLoginSetting = await _settingService.UsesBiometricAuthentication();
                var IsBiometricAuthenticationEnable = false;
                // IsBiometricAuthenticationEnable stays false unless the setting holds a value
                // bool.TryParse accepts. "True" and "false" are accepted in any letter case;
                // anything else leaves it false.
                if (UsesBiometricLoginSetting != null && !string.IsNullOrWhiteSpace(UsesBiometricLoginSetting.SettingValue) &&
                    bool.TryParse(UsesBiometricLoginSetting.SettingValue, out IsBiometricAuthenticationEnable))
                {
                    IsBiometricAuthenticationEnable = Convert.ToBoolean(UsesBiometricLoginSetting.SettingValue);
                }

                var SecureKeySetting = await _settingService.GetSecureLoginKey();
                var lastlogin = await _settingService.GetSettingForLatestUser();
                var lastUser = lastlogin?.SettingValue;
                if (IsBiometricAuthenticationEnable &&
                    !string.IsNullOrWhiteSpace(Uid) &&
                    !string.IsNullOrWhiteSpace(lastUser) &&
                    Equals(lastUser, Uid) &&
                    !Equals(SecureKeySetting, null) &&
                    !string.IsNullOrWhiteSpace(SecureKeySetting.SettingValue))
                {
                    var type = await _biometric.GetAuthenticationTypeAsync();

                    // The prompt text depends on the reported type: the face wording for Face, and
                    // the fingerprint wording for any other type.
                    var message = type == AuthenticationType.Face ? "Confirm face to continue" : "Confirm fingerprint to continue";
                    var request = new BiometricRequestConfiguration("Sign In", message)
                    {
                        CancelTitle = "Cancel"
                    };

                    var result = await _biometric.AuthenticateAsync(request);

                    if (result.Authenticated)
                    {

                        try
                        {
                            // Decrypts with the trimmed Uid, which matches the trimmed email
                            // NewSession passed when it saved the key.
                            Pwd = VAppCrypto.Decrypt(SecureKeySetting.SettingValue, Uid.Trim());
                            NewSession();
                        }
                        catch (Exception)
                        {
                            await _pageDialogService.DisplayAlertAsync(CommonResourceConstants.BiometricLoginFailedTitle, CommonResourceConstants.BiometricLoginFailedMessage, "OK");
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
                        {
                            await _pageDialogService.DisplayAlertAsync("Biometric Authentication Failed", result.ErrorMessage, "OK");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only opens the help popup; ClosePolicyPopup hides it again.
        /// </summary>
        private async void NavigateToConatctUs()
        {
            ShowNeedHelp = true;
        }

        private async Task NavigateToSafetyObservationPage()
        {
            var parameters = new NavigationParameters();
            parameters.Add("FromLogin", true);

            await Navigation.NavigateAsync(Resources.Dictionary.PageLibrary.GetPageFromMasterPage("ReportSafetyConcernPage"), parameters);
        }

        /// <summary>
        /// Builds the QR payload from four saved settings. A dictionary keyed PCN, CRWID, FIRSTNAME
        /// and LASTNAME is serialized to JSON, encoded as UTF-8 and then as Base64. Example: values
        /// 1, 2, A and B give a JSON object mapping PCN to "1", CRWID to "2", FIRSTNAME to "A" and
        /// LASTNAME to "B" before encoding. If a settings read throws, the empty catch leaves
        /// QrData unchanged. The alert therefore shows only while QrData is still blank, and a
        /// payload from an earlier successful call is reused.
        /// </summary>
        private async Task ShowQrCodePopup()
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                string crewId = (await _settingService.GetSetting("crewidQR")).SettingValue;
                string firstName = (await _settingService.GetSetting("crewnameQR")).SettingValue;
                string pcn = (await _settingService.GetSetting("pcnQR")).SettingValue;
                string lastName = (await _settingService.GetSetting("lastnameQR")).SettingValue;

                dict.Add("PCN", pcn);
                dict.Add("CRWID", crewId);
                dict.Add("FIRSTNAME", firstName);
                dict.Add("LASTNAME", lastName);

                QrData = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dict)));
            }
            catch (Exception) { }

            if (string.IsNullOrWhiteSpace(QrData))
            {
                await _pageDialogService.DisplayAlertAsync("Information", "You must register and login before the QR feature is available", "OK");
                return;
            }

            ShowQrCode = true;
        }

        /// <summary>
        /// Navigation errors are reported through the inherited Exception service and do not
        /// propagate out of the command; CreateAccountAction below does the same.
        /// </summary>
        private async Task ForgotPasswordAction()
        {
            try
            {
                await Navigation.NavigateAsync("EnterEmailPage");
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
            }
        }


        private async Task CreateAccountAction()
        {
            try
            {
                await Navigation.NavigateAsync("CreateUserAccountPage");
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
            }
        }

        /// <summary>
        /// Declared async void because it is both a command handler and a call from
        /// FingerPrintAuthenticate. The checks run in order: both fields blank, then Uid, then Pwd,
        /// then connectivity. Each shows its own alert and returns before any state changes.
        /// Example: Uid "a@b" with a blank Pwd passes the first two checks and stops at the
        /// EnterPassword alert.
        /// </summary>
        async void NewSession()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Uid) && string.IsNullOrWhiteSpace(Pwd))
                {
                    await _pageDialogService.DisplayAlertAsync("Information", SeafarerResources.EnterUserNamePassword, "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(Uid))
                {
                    await _pageDialogService.DisplayAlertAsync("Information", SeafarerResources.EnterUserName, "OK");
                    return;
                }
                if (string.IsNullOrWhiteSpace(Pwd))
                {
                    await _pageDialogService.DisplayAlertAsync("Information", SeafarerResources.EnterPassword, "OK");
                    return;
                }
                if (!IsDataConnectionEnabled())
                {
                    await _pageDialogService.DisplayAlertAsync("Information", "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    return;
                }
                // Publishes SetKeybrdVisibilityMsg with LoginSeafarerPage mapped to false before
                // authenticating.
                _eventAggregator.GetEvent<SetKeybrdVisibilityMsg>().Publish(new Dictionary<string, bool> { { "LoginSeafarerPage", false } });

                // Navigation stays blocked and a status is shown for the rest of the login. Both
                // are restored after the try, whether the login succeeded, failed or threw.
                AllowNavigation = false;
                Status = $"Authenticating...";
                VResponse result = null;
                string response = string.Empty;
                // Credentials are trimmed only for this call. A null or unauthenticated result
                // takes the failure branch.
                await InvokeAsync(() => Security.CreateSeafarerSession(_email?.Trim(), _password?.Trim(), AppName, AppVersionString), res => { result = res; }, null, false, false);
                if (!Equals(result, null) && result.Authenticated)
                {
                    _appSettings.TokenApiResponse = result;

                    AppProperties.SetAppProperty(Key.IsUserLoggedIn, true);

                    // saveCurrentVessel is set to true only when absent, so an existing value
                    // survives later logins.
                    var lastVessel = await _settingService.GetSetting("saveCurrentVessel");
                    UserProfile settings = null;
                    if (Equals(lastVessel, null))
                    {
                        await _settingService.AddSetting(new AppSetting { SettingName = "saveCurrentVessel", SettingValue = true.ToString() });
                    }
                    await _settingService.AddSetting(new AppSetting { SettingName = "emailName", SettingValue = _email });

                    var UseBiometricAuthenticationSetting = await _settingService.GetSetting(SettingConstants.UseBiometricAuthentication);

                    // The login key is saved again on every successful login, encrypted with the
                    // trimmed email. FingerPrintAuthenticate later decrypts this value.
                    await _settingService.SaveSecureLoginKey(VAppCrypto.Encrypt(_password, _email.Trim()));

                    // The biometric opt-in is asked only when no UseBiometricAuthentication
                    // setting exists and hardware is available. The Yes/No answer is saved, so the
                    // question is not repeated. Without hardware nothing is saved, so the question
                    // can come up on a later login.
                    if (Equals(UseBiometricAuthenticationSetting, null))
                    {
                        var biometricAvailability = _biometric.IsAvailable();
                        if (biometricAvailability)
                        {
                            var alertResult = await _pageDialogService.DisplayAlertAsync(CommonResourceConstants.BiometricAuthentication, "Do you want to enable biometric login?", "Yes", "No");
                            await _settingService.SaveUseBiometricAuthentication(alertResult);
                        }
                    }



                    // Tokens, their expiry and the UTC login time are stored as strings in
                    // settings.
                    await _settingService.AddSetting(new AppSetting { SettingName = "vsid", SettingValue = result.AccessToken });
                    await _settingService.AddSetting(new AppSetting { SettingName = "expiresin", SettingValue = result.Expires.ToString() });
                    await _settingService.AddSetting(new AppSetting { SettingName = "rfid", SettingValue = result.RefreshToken });
                    await _settingService.AddSetting(new AppSetting { SettingName = "loginTime", SettingValue = DateTime.UtcNow.ToString() });
                    Application.Current.Properties["UserName"] = _email;
                    // Keeps the user name in the persisted application properties and removes any
                    // "Password" entry before saving them.
                    Application.Current.Properties.Remove("Password");
                    await Application.Current.SavePropertiesAsync();

                    // Office mode is read again after login. When none exists, a default of false
                    // is saved; otherwise the stored value is copied to App.OfficeModeVal.
                    OfficeModeSettings = await _settingService.GetOfficeModeSettingUser();
                    if (OfficeModeSettings == null)
                    {
                        await _settingService.AddOfficeModeSetting(new OfficeMode { OfficeModeValue = false });
                    }
                    else
                    {
                        App.OfficeModeVal = OfficeModeSettings.OfficeModeValue;
                    }

                    AppProperties.SetAppProperty(Key.IsLogoutPerformed, true);


                    // These follow-up steps run in order after the tokens are stored: push
                    // registration, branding refresh, then the terms and data consent check.
                    await RegisterUserForPushNotification();

                    await GetClientBrandingData();
                    var isAccepted = await ValidateTermsConditionsAndDataConsent();
                }
                else
                {
                    // A failed login is logged with the entered user id before the alert is shown.
                    Exception.Info("LoginFail", new Dictionary<string, string>
                    {
                        {"Userid", _email}
                    });

                    await _pageDialogService.DisplayAlertAsync("Login Error", "User credentials could not be authenticated", SeafarerResources.ButtonOk);
                }
            }
            catch (Exception ex)
            {
                Exception.Error(GetType().Name, ex, true);
            }
            // Reached after success, failure or a caught exception, but not after the early
            // validation returns, which exit before Status or AllowNavigation change.
            Status = "";
            AllowNavigation = true;
            Busy = false;
        }

        #endregion

        #region Register for Push Notification
        /// <summary>
        /// Registers this installation for push notifications under the entered email, and does
        /// nothing when the email is empty. The App Center install id is waited on synchronously
        /// through .Result.
        /// </summary>
        private async Task RegisterUserForPushNotification()
        {
            if (string.IsNullOrEmpty(_email))
                return;

            RegisterPushNotificationRequest request = new RegisterPushNotificationRequest
            {
                ACU_ClientId = ApiUriConstants.ClientId,
                ACU_Email = _email,
                SFR_DeviceOS = Device.RuntimePlatform,
                SFR_InstallationID = AppCenter.GetInstallIdAsync().Result.ToString(),
                SFR_IsUserLoggedIn = true
            };

            var IsRegisterUserForPushNotificationSuccess = false;
            await InvokeAsync(() => _notificationService.RegisterUserForPushNotification(request, GetCurrentCancellationToken()), res => { IsRegisterUserForPushNotificationSuccess = res; }, null, false, false);
        }
        #endregion register push notification


        #region Need Help Section Methods

        private void ClosePolicyPopup()
        {
            ShowNeedHelp = false;
        }
        #endregion

        #region QR Code Methods

        private void CloseQrCodePopup()
        {
            ShowQrCode = false;
        }

        #endregion

        #region Toggle Password Visibility Methods

        /// <summary>
        /// Flips masking. The icon uses one color while the text is masked, the same color
        /// OnNavigatingTo sets, and another while it is visible.
        /// </summary>
        private void TogglePasswordVisibility()
        {
            IsPassword = !IsPassword;

            if (IsPassword)
            {
                ShowPasswordIcon = Color.FromHex("#CDD6DB");
            }
            else
            {
                ShowPasswordIcon = Color.FromHex("#68DA6A");
            }
        }

        private void DisplaySelectedEnvironment()
        {
            SelectedEnv = "NA";
        }

        #endregion
    }
}
