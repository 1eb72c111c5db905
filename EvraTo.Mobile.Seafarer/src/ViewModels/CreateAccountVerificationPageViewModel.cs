/*
 * Drives the account verification step of sign-up: on arrival it reads the email, new password and
 * crew id passed in, asks the server to send a registration code, and starts a per-second
 * countdown of how long that code stays valid. When the entered code is accepted, closing the
 * status panel signs the user in with the new password, stores the returned tokens and login
 * details, refreshes the client branding and then runs the terms and data-consent check. The
 * shared Busy flag gates the commands while any server call is running, and _isStatusSuccess
 * carries the validation outcome from the create-account action to the close-status action.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.Utility;
using static System.Net.Mime.MediaTypeNames;
using Newtonsoft.Json.Linq;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CreateAccountVerificationPageViewModel : SeafarerBaseViewModel
    {
        #region Private Declarations

        DelegateCommand _closeStatusCommand;
        /// <summary>
        /// Set only by the code validation in CreateAccountCommandAction; CloseStatusCommandAction
        /// reads it to decide between signing in and just hiding the status panel.
        /// </summary>
        bool _isStatusSuccess = false;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private string _code;
        private string _emailId;
        private string _newPassword;
        private string _crewId;
        DelegateCommand _createAccountCommand;
        private readonly ICrewService _crewService;
        private readonly IAppSettings _appSettings;
        private readonly ISettingService _settingService;
        private DelegateCommand _resendCommand;
        private DelegateCommand _closeCommand;
        private Timer _timer;
        /// <summary>
        /// Seconds left on the code, counted down on the timer thread; the timer stops when it
        /// reaches zero.
        /// </summary>
        private double _countSeconds;
        private DateTime? oTPExpiry;
        /// <summary>
        /// Minutes a sent code is valid for, from the global settings or 10 when none is
        /// configured; StartOTPCountDown turns it into the countdown span.
        /// </summary>
        private int accessCodeExpiryMin;
        #endregion

        #region Constructor
        public CreateAccountVerificationPageViewModel(IExceptionService exService, IPageDialogService pageDialogService, ISecurityService securityService, INavigationService navigationService, ISettingService setting, IAppSettings appSettings, IEventAggregator eventAggregator, ICrewService crewService)
           : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _crewService = crewService;
        }
        #endregion

        #region Public Properties

        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }

        public string EmailId
        {
            get { return _emailId; }
            set { SetProperty(ref _emailId, value); }
        }

        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                SetProperty(ref _newPassword, value);
            }
        }

        public string CrewId
        {
            get { return _crewId; }
            set { SetProperty(ref _crewId, value); }
        }

        /// <summary>
        /// Remaining validity held as a time of day on DateTime's earliest date; null until a code
        /// has been sent, because SetUpTimer clears it.
        /// </summary>
        public DateTime? OTPExpiry
        {
            get => oTPExpiry;
            set => SetProperty(ref oTPExpiry, value);
        }

        public int AccessCodeExpiryMin
        {
            get => accessCodeExpiryMin;
            private set => accessCodeExpiryMin = value;
        }

        /// <summary>
        /// Enabled only when no call is running and a code has been typed; ObservesProperty
        /// re-evaluates CanExecute whenever Busy or Code changes.
        /// </summary>
        public DelegateCommand CreateAccountCommand => _createAccountCommand ?? (_createAccountCommand = new DelegateCommand(async () => await CreateAccountCommandAction(), () => (!Busy && !string.IsNullOrWhiteSpace(Code))).ObservesProperty(() => Busy).ObservesProperty(() => Code));

        /// <summary>
        /// Disabled while Busy so the sign-in started from a successful status cannot be launched
        /// twice.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(() => CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(async () => await CloseAction()));

        /// <summary>
        /// Sends a fresh code and, on success, restarts the countdown from the full expiry time.
        /// </summary>
        public DelegateCommand ResendCommand => _resendCommand ?? (_resendCommand = new DelegateCommand(async () => await SendRegistrationCode()));

        #endregion

        #region LifeCycle Methods

        /// <summary>
        /// The order matters: the timer is rebuilt and the expiry minutes loaded before
        /// SendRegistrationCode, which starts the countdown from AccessCodeExpiryMin, and the
        /// navigation parameters must be read first because the registration call uses EmailId,
        /// NewPassword and CrewId.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Resource keys for the texts this page shows in the selected language.
            List<string> keys = new List<string>() { "Close", "AppName", "WelcomeMsgVCrew", "CreateAccountLable", "SentAccessCode", "EnterAccessCode", "OTPPlaceholder", "ResentVerificationPin", "Login"};
            SetSelectedLanguageByKey(keys);
            SetUpTimer();
            GlobalSetting globalSetting = await GetGlobalSetting(false);
            // A missing setting or a missing AccessCodeExpiry value both fall back to 10 minutes.
            if (globalSetting != null && globalSetting.AccessCodeExpiry != null) { AccessCodeExpiryMin = globalSetting.AccessCodeExpiry.Value; } else { AccessCodeExpiryMin = 10; }
            if (parameters != null)
            {
                if (parameters.ContainsKey(nameof(EmailId)))
                    EmailId = parameters.GetValue<string>(nameof(EmailId));
                if (parameters.ContainsKey(nameof(NewPassword)))
                    NewPassword = parameters.GetValue<string>(nameof(NewPassword));
                if (parameters.ContainsKey(nameof(CrewId)))
                    CrewId = parameters.GetValue<string>(nameof(CrewId));
            }
            // Sending the code here means arriving on the page already triggers the first code.
            await SendRegistrationCode();
        }

        #endregion

        #region Private members

        /*COUNT Down For OTP Expiry*/
        void StartOTPCountDown()
        {            
            // Example: 10 minutes gives a span of 600 seconds, so OTPExpiry starts at 00:09:59 and
            // _countSeconds at 600.
            TimeSpan span = TimeSpan.FromMinutes(AccessCodeExpiryMin);
            OTPExpiry = new DateTime(span.Ticks).AddSeconds(-1);
            _countSeconds = span.TotalSeconds;
            // Each elapsed second calls OnTimedEvent until _countSeconds runs out.
            _timer.Enabled = true;
            _timer.Start();
        }
        /// <summary>
        /// Runs on a timer thread: the counter is decremented there, while the OTPExpiry change is
        /// posted to the main thread because it raises a property change for the bound view.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            _countSeconds--;
            // Null-conditional keeps a cleared OTPExpiry as null rather than throwing.
            MainThread.InvokeOnMainThreadAsync(() => { OTPExpiry = OTPExpiry?.AddSeconds(-1); });
            // Equality is enough because the counter starts at a whole number of seconds and drops
            // by exactly one per tick.
            if (_countSeconds == 0)
            {
                this._timer.Stop();
            }
        }

        /// <summary>
        /// Called on every visit to the page, so any earlier timer is detached and disposed first;
        /// unhooking OnTimedEvent stops an old timer from decrementing the new count.
        /// </summary>
        void SetUpTimer()
        {
            OTPExpiry = null;
            if (_timer != null)
            {
                _timer.Elapsed -= OnTimedEvent;
                _timer.Stop();
                _timer.Close();
                _timer.Dispose();
                _timer = null;
            }
            _timer = new Timer();
            // One tick per second, matching the one-second step in OnTimedEvent.
            _timer.Interval = 1000;
            _timer.Elapsed += OnTimedEvent;
        }        

        /// <summary>
        /// Checks connectivity, then validates the typed code against EmailId on the server; the
        /// outcome is shown in the status panel rather than a dialog.
        /// </summary>
        private async Task CreateAccountCommandAction()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    // IsPopUpDisplayed brackets every dialog on this page so the base class knows
                    // a popup is open.
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                Busy = true;
                await InvokeAsync(() => Security.ValidateRegistrationCode(EmailId, Code), (success) =>
                {
                    // Both branches show the status panel; only the flags and text differ, and
                    // _isStatusSuccess decides what closing it does.
                    if (success)
                    {
                        _isStatusSuccess = true;
                        StatusVisibility = true;
                        SuccessVisibility = true;
                        UpdateFailed = false;
                        StatusText = SeafarerResources.RegistrationdSuccess;
                    }
                    else
                    {
                        _isStatusSuccess = false;
                        StatusVisibility = true;
                        SuccessVisibility = false;
                        UpdateFailed = true;
                        StatusText = SeafarerResources.TryAgain;
                    }
                }, null, true, false);
                // Busy is cleared on both the normal and the exception path so the commands become
                // usable again.
                Busy = false;
            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// After a failed validation it only hides the status panel so the user can retry the code;
        /// after a success it signs in with the email and the password chosen earlier.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            VResponse result = null;
            // This early return happens before Busy is set, so there is nothing to clear.
            if (!_isStatusSuccess)
            {
                StatusVisibility = false;
                return;
            }
            try
            {
                Busy = true;

                await InvokeAsync(() => Security.CreateSeafarerSession(EmailId,NewPassword, AppName, AppVersionString),
                    (res) =>
                    {
                        result = res;
                    }, null, false, false
                );

                // Only an authenticated response is stored; a null result or a rejected session
                // shows the generic try-again dialog.
                if (!Equals(result, null) && result.Authenticated)
                {
                    //Set varaibles
                    _appSettings.TokenApiResponse = result;

                    // Tokens, expiry, email and UTC login time are saved as named settings so
                    // later app starts can read the session.
                    await _settingService.AddSetting(new AppSetting { SettingName = "vsid", SettingValue = result.AccessToken });
                    await _settingService.AddSetting(new AppSetting { SettingName = "rfid", SettingValue = result.RefreshToken });
                    await _settingService.AddSetting(new AppSetting { SettingName = "expiresin", SettingValue = result.Expires.ToString() });
                    await _settingService.AddSetting(new AppSetting { SettingName = "emailName", SettingValue = EmailId });
                    await _settingService.AddSetting(new AppSetting { SettingName = "loginTime", SettingValue = DateTime.UtcNow.ToString() });
                    // The password is stored encrypted with VAppCrypto, passing the trimmed email
                    // as its second argument.
                    await _settingService.SaveSecureLoginKey(VAppCrypto.Encrypt(NewPassword, EmailId.Trim()));

                    //Get ClientCompany Logo
                    await GetClientBrandingData();                    

                    // The terms and data-consent check comes last, once the session and branding
                    // are set up.
                    bool isAccepted = await ValidateTermsConditionsAndDataConsent();
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            // Reached after success, failure or an exception, so Busy is always released once it
            // was set.
            Busy = false;
        }

        /// <summary>
        /// Leaves the verification flow by going to the login page; navigation errors go to the
        /// exception service.
        /// </summary>
        private async Task CloseAction()
        {

            try
            {
                await Navigation.NavigateAsync("LoginSeafarerPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Registers the user with EmailId, NewPassword and CrewId, which makes the server send a
        /// code; used both on arrival and by ResendCommand.
        /// </summary>
        private async Task SendRegistrationCode()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                Busy = true;
                
                await InvokeAsync(() => Security.RegisterUser(EmailId, NewPassword, CrewId),
                     async (success) =>
                     {
                         if (success)
                         {
                             // The countdown starts before the dialog, so the time counts from the
                             // send and not from when the dialog is closed.
                             StartOTPCountDown();
                             IsPopUpDisplayed = true;
                             await _pageDialogService.DisplayAlertAsync(SeafarerResources.Success, SeafarerResources.NewCodeSent, SeafarerResources.ButtonOk);
                             IsPopUpDisplayed = false;
                         }
                         else
                         {
                             IsPopUpDisplayed = true;
                             await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                             IsPopUpDisplayed = false;
                         }
                     }, null, true, false
                );
                Busy = false;

            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }
        #endregion
        /// <summary>
        /// Applies the given branding, or the company info saved on the device when none is passed.
        /// </summary>
        private async Task InitilizeClientBranding(ClientCompany LocalClientBrandInfo = null)
        {
            ClientCompany LocalClientInfo;

            if (LocalClientBrandInfo != null)
                LocalClientInfo = LocalClientBrandInfo;
            else
                LocalClientInfo = await _settingService.GetClientCompany();

            App.IntitializeClientBranding(LocalClientInfo);
        }

        /// <summary>
        /// Returns true once branding has been fetched and applied or cleared, and false when
        /// offline or when a call or parse fails; the finally block clears Busy on every path,
        /// including the offline return.
        /// </summary>
        private async Task<bool> GetClientBrandingData()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }
                // The saved copy is read first so its content hash can be compared with the
                // server's.
                var LocalClientBrandInfo = await _settingService.GetClientCompany();
                ClientCompany NewClientBrandInfo = null;
                string ClientBrandDataJson = string.Empty;

                await InvokeAsync(() => _crewService.GetClientBrandInfo(GetCurrentCancellationToken()),
                   (result) =>
                   {
                       NewClientBrandInfo = result;
                   }, null, true, false
                  );

                // A null result from the server means no client branding: the saved copy is
                // deleted and the app branding is reset with null.
                if (NewClientBrandInfo != null)
                {
                    /*if FileHash is null Or different with the local available -  hit CMS service - dowload and save the Content*/
                    if (LocalClientBrandInfo == null || LocalClientBrandInfo?.CMSCdnHash != NewClientBrandInfo.CMSCdnHash)
                    {
                        await InvokeAsync(() => _crewService.GetClientBrandData(NewClientBrandInfo.CMSBrandingId.ToString(), NewClientBrandInfo.CMSBrandingToken,GetCurrentCancellationToken()),
                        (result) =>
                        {
                            ClientBrandDataJson = result;
                        }, null, true, false
                        );

                        // Nothing is saved or applied when the download comes back empty.
                        if (ClientBrandDataJson.IsNotNullOrWhiteSpace())
                        {
                            // Fields are read from the story.content object of the returned JSON;
                            // the ?. only covers a missing last key, so a missing parent object
                            // throws and lands in the catch block.
                            JObject content = JObject.Parse(ClientBrandDataJson);
                            NewClientBrandInfo.ClientName = content["story"]["content"]["Name"]?.ToString();
                            NewClientBrandInfo.ClientLogoImageLink = content["story"]["content"]["Client_Logo"]["filename"]?.ToString();
                            NewClientBrandInfo.ClientPrimaryColor = content["story"]["content"]["Primary_Color"]["color"]?.ToString();
                            NewClientBrandInfo.ClientSecondaryColor = content["story"]["content"]["Secondary_Color"]["color"]?.ToString();
                            NewClientBrandInfo.ClientBackgroundColor = content["story"]["content"]["Background_Color"]["color"]?.ToString();
                            NewClientBrandInfo.ClientBackgroundImageLink = content["story"]["content"]["Background_Image"]["filename"]?.ToString();
                            NewClientBrandInfo.ClientLogoWidth = content["story"]["content"]["Client_Logo_Width"]?.ToString();
                            NewClientBrandInfo.ClientLogoHeight = content["story"]["content"]["Client_Logo_Height"]?.ToString();

                            // The new info is saved even without a primary color, so the next hash
                            // comparison finds it and skips the download.
                            await _settingService.SaveClientCompany(NewClientBrandInfo);
                            // Branding is applied only when a primary color is present; otherwise
                            // the current app branding is kept.
                            if (NewClientBrandInfo.ClientPrimaryColor.IsNotNullOrWhiteSpace())
                            {
                                await InitilizeClientBranding(NewClientBrandInfo);
                            }
                        }
                    }
                    else
                    {
                        // Hashes match, so the saved copy is reused without downloading the
                        // content again.
                        if (LocalClientBrandInfo.ClientPrimaryColor.IsNotNullOrWhiteSpace())
                        {
                            await InitilizeClientBranding(LocalClientBrandInfo);
                        }
                    }
                }
                else
                {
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
            finally { Busy = false; }
            return false;
        }
    }
}
