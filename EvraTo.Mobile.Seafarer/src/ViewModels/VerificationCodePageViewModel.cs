/*
 * Drives the screen where a seafarer enters an emailed access code, either to change a known
 * password or to reset a forgotten one, with PageName choosing the flow. On navigation it reads
 * the email, the passwords and the page name from the parameters, picks the code lifetime and
 * sends a code at once. A successful send starts a one-second timer that counts OTPExpiry down.
 * Submit routes to ChangePasswordAction on ChangePasswordPage and to ForgottenPasswordAction
 * otherwise; both fill the shared status fields, and _isStatusSuccess later decides where
 * CloseStatusCommand navigates. Busy and AllowNavigation are raised during each server call and
 * lowered after it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class VerificationCodePageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Set true only after a password update, or a reset followed by a login, has succeeded.
        /// CloseStatusCommandAction navigates onward when it is set and only hides the status panel
        /// when it is not.
        /// </summary>
        bool _isStatusSuccess = false;
        private string _emailId;
        private string _oldPassword;
        private string _newPassword;
        private string _confirmNewPassword;
        private string _code;
        private string _pageName;
        private string _pageTitle;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private DelegateCommand _submitCommand;
        private DelegateCommand _closeStatusCommand;
        private DelegateCommand _forgottenPasswordCommand;
        private DelegateCommand _resendCommand;
        private DelegateCommand _closeCommand;
        /// <summary>
        /// Created fresh by SetUpTimer on each arrival and started only after a code has been sent.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Seconds left in the code lifetime, decremented on the timer thread; the timer stops when
        /// this reaches zero.
        /// </summary>
        private double _countSeconds;
        /// <summary>
        /// Backing field for the displayed countdown: a DateTime whose time of day holds the
        /// remaining time, not a real expiry moment.
        /// </summary>
        private DateTime? oTPExpiry;
        private int accessCodeExpiryMin;

        public VerificationCodePageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting, IAppSettings appSettings) : base(ex,security,navigationService,eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
        }
        /// <summary>
        /// Filled from navigation parameters and trimmed before it is sent to the server.
        /// </summary>
        public string EmailId
        {
            get
            {
                return _emailId;
            }
            set
            {
                SetProperty(ref _emailId, value);
            }
        }
        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }
        /// <summary>
        /// Sent as the current password, and only by the change flow.
        /// </summary>
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                SetProperty(ref _oldPassword, value);
            }
        }
        /// <summary>
        /// Sent with the code by both submit flows. After a reset it is also used to log in and is
        /// stored in encrypted form.
        /// </summary>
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
        public string ConfirmNewPassword
        {
            get
            {
                return _confirmNewPassword;
            }
            set
            {
                SetProperty(ref _confirmNewPassword, value);
            }
        }
        public string PageName
        {
            get
            {
                return _pageName;
            }
            set
            {
                SetProperty(ref _pageName, value);

                // Setting the page also picks the title. Only the exact string ChangePasswordPage
                // gets the change-password title; every other value, including null and
                // CreatePasswordPage, gets the forgot-password title.
                if(PageName == "ChangePasswordPage")

                {
                    PageTitle = SeafarerResources.ChangePassword;
                }
                else
                {
                    PageTitle = SeafarerResources.ForgotYourPwd;
                }
            }
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }


        /// <summary>
        /// Disabled while Busy, so the status panel cannot be closed while a call or navigation is
        /// running.
        /// </summary>
        public DelegateCommand CloseStatusCommand
        {
            get => _closeStatusCommand ??
                      (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy)
                      .ObservesProperty(() => Busy) as DelegateCommand);
        }

        /// <summary>
        /// On ChangePasswordPage the code checks a change against the old password; on any other
        /// page, CreatePasswordPage included, it resets by email. The command is enabled only while
        /// not busy and with a non-empty Code, and is re-evaluated when either of these changes.
        /// </summary>
        public DelegateCommand SubmitCommand
        {
            get => _submitCommand ??
                      (_submitCommand = new DelegateCommand(async () => await (_pageName == "ChangePasswordPage" ? ChangePasswordAction() : ForgottenPasswordAction()), () => !Busy && !string.IsNullOrEmpty(Code))
                                           .ObservesProperty(() => Busy).ObservesProperty(() => Code) as DelegateCommand);
        }

        /// <summary>
        /// Only Busy gates this command, so the empty-code case is handled by the alerts inside
        /// ForgottenPasswordAction.
        /// </summary>
        public DelegateCommand ForgottenPasswordCommand
        {
            get => _forgottenPasswordCommand ??
                      (_forgottenPasswordCommand = new DelegateCommand(async () => await ForgottenPasswordAction(), () => !Busy)
                      .ObservesProperty(() => Busy).ObservesProperty(() => Code) as DelegateCommand);
        }

        /// <summary>
        /// Runs the same send path as arrival, so a successful resend also restarts the countdown.
        /// </summary>
        public DelegateCommand ResendkCommand
        {
            get => _resendCommand ??
                      (_resendCommand = new DelegateCommand(async () => await SendCodeAction()));
        }
        public DelegateCommand CloseCommand
        {
            get => _closeCommand ??
                      (_closeCommand = new DelegateCommand(async () => await CloseAction()));
        }

        /// <summary>
        /// Raises change notification so the bound countdown label updates. OnTimedEvent writes it
        /// from the main thread.
        /// </summary>
        public DateTime? OTPExpiry
        {
            get => oTPExpiry;
            set => SetProperty(ref oTPExpiry, value);
        }

        /// <summary>
        /// Code lifetime in minutes. OnNavigatingTo sets it before the first send, and
        /// StartOTPCountDown reads it.
        /// </summary>
        public int AccessCodeExpiryMin { get => accessCodeExpiryMin; private set => accessCodeExpiryMin = value; }

        /// <summary>
        /// Runs on each arrival. Because it is async void, the code send finishes after the
        /// framework's navigation call has returned.
        /// </summary>
        public override async  void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string> { "SentAccessCode", "EnterAccessCode", "ResentVerificationPin", "CodeWillExpireIn", "Login" };
            SetSelectedLanguageByKey(keys);
            // Clears the countdown and replaces any timer left from an earlier visit before a new
            // code is requested.
            SetUpTimer();
            if (parameters != null)
            {
                if (parameters.ContainsKey("EmailId")) EmailId = parameters.GetValue<string>("EmailId");
                if (parameters.ContainsKey("OldPassword")) OldPassword = parameters.GetValue<string>("OldPassword");
                if (parameters.ContainsKey("NewPassword")) NewPassword = parameters.GetValue<string>("NewPassword");
                // PageName decides the expiry lookup and the send branch below, so it has to be
                // read before them.
                if (parameters.ContainsKey("PageName")) PageName = parameters.GetValue<string>("PageName");
              
            }
            // Only pages other than ForgotPasswordPage read the lifetime from global settings, and
            // they fall back to 10 minutes when the settings or their AccessCodeExpiry are absent.
            // The forgot-password flow always uses 10. Example: an AccessCodeExpiry of 15 gives 15
            // minutes on ChangePasswordPage but 10 on ForgotPasswordPage.
            if (!string.IsNullOrWhiteSpace(PageName) && !("ForgotPasswordPage".Equals(PageName)))
            {
                GlobalSetting globalSetting = await GetGlobalSetting();
                if (globalSetting != null && globalSetting.AccessCodeExpiry.HasValue)
                {
                    AccessCodeExpiryMin = globalSetting.AccessCodeExpiry.Value;
                }
                else
                {
                    AccessCodeExpiryMin = 10;
                }
            }
            else
            {
                AccessCodeExpiryMin = 10;
            }


            // Sends the first code automatically. AccessCodeExpiryMin must already be set here,
            // because a successful send starts the countdown from it.
            await SendCodeAction();
        }

        /// <summary>
        /// Unhooks, stops and disposes any previous timer so that it no longer decrements the
        /// countdown. It then builds a one-second timer that stays stopped until StartOTPCountDown
        /// runs.
        /// </summary>
        private void SetUpTimer()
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
            _timer = new System.Timers.Timer
            {
                Interval = 1000
            };
            _timer.Elapsed += OnTimedEvent;
        }
      

        /// <summary>
        /// Requests an access code from the server. Without a data connection it only shows an
        /// alert and returns, leaving Busy and AllowNavigation untouched. The change and create
        /// flows send a password-change code using the stored access token; every other flow
        /// requests a forgotten-password code for the trimmed email.
        /// </summary>
        public async Task SendCodeAction()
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

                AllowNavigation = false;
                Busy = true;

                if (_pageName == "ChangePasswordPage" || _pageName == "CreatePasswordPage")
                {
                    // The token is copied from the saved login response before the call; when
                    // there is no saved response it becomes null.
                    Security.Token = _appSettings.TokenApiResponse?.AccessToken;
                    // resetBusyIndicator is false, so Busy stays under this method's control and
                    // is cleared after the try block.
                    await InvokeAsync(() => Security.SendPasswordChangeCode(),
                        async success =>
                        {
                            if (success)
                            {
                                StartOTPCountDown();
                                IsPopUpDisplayed = true;
                                IsPopUpDisplayed = false;
                            }
                            else
                            {
                                IsPopUpDisplayed = true;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                            }

                        }, resetBusyIndicator: false);
                    
                    
                }
                else
                {
                    await InvokeAsync(() => Security.ForgottenPassword(EmailId.Trim()),
                        async success =>
                        {
                            if (success)
                            {
                                StartOTPCountDown();
                                IsPopUpDisplayed = true;
                                IsPopUpDisplayed = false;
                            }
                            else
                            {
                                IsPopUpDisplayed = true;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;

                                // A failed reset request returns the user to the email entry page
                                // after the alert is dismissed.
                                await Navigation.NavigateAsync("EnterEmailPage");
                            }

                        }, resetBusyIndicator: false);
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex,true);
                IsPopUpDisplayed = false;
            }
            // Reached after success, failure or a logged exception, so Busy and AllowNavigation
            // are restored once a request has started.
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        /// <summary>
        /// Worked example: an AccessCodeExpiryMin of 10 gives 600 seconds, so OTPExpiry becomes day
        /// one at 00:09:59 and _countSeconds becomes 600. Each call resets both values, so a resend
        /// restarts the full lifetime.
        /// </summary>
        private void StartOTPCountDown()
        {
            TimeSpan timeSpan = TimeSpan.FromMinutes(AccessCodeExpiryMin);

            OTPExpiry = new DateTime(timeSpan.Ticks).AddSeconds(-1);
            _countSeconds = timeSpan.TotalSeconds;

            _timer.Enabled = true;
            _timer.Start();
        }

        /// <summary>
        /// Raised every second on a thread-pool thread. The counter is decremented on that thread,
        /// while the bound OTPExpiry is changed on the main thread so that the UI update is
        /// marshalled. The timer stops when the counter reaches exactly zero.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            _countSeconds--;
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                OTPExpiry = OTPExpiry?.AddSeconds(-1);
            });
            if (_countSeconds == 0)
            {
                _timer.Stop();
            }
        }

        /// <summary>
        /// Validates before calling out, in order: a data connection, a non-empty Code, and a Code
        /// that parses as an integer. Each failure shows its own alert and returns before Busy is
        /// set.
        /// </summary>
        public async Task ChangePasswordAction()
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

                if (string.IsNullOrEmpty(Code))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.EnterVerificationCode, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                int code;
                // By default int.TryParse accepts surrounding whitespace and a sign. So " 1234"
                // passes and is trimmed before sending, while "12a4" or a value beyond the int
                // range is rejected.
                if (!int.TryParse(Code, out code))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidateVerificationCode, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                AllowNavigation = false;
                Busy = true;

                // The passwords and the code are trimmed before sending. On failure the status
                // shows the code-expired message, and _isStatusSuccess records the outcome for
                // CloseStatusCommandAction.
                await InvokeAsync(() => Security.UpdateExistingPassword(OldPassword.Trim(), NewPassword.Trim(), Code.Trim()),
                    success =>
                    {
                        if (success)
                        {
                            _isStatusSuccess = true;
                            StatusVisibility = true;
                            SuccessVisibility = true;
                            UpdateFailed = false;
                            StatusText = SeafarerResources.ChangePasswordSuccess;
                        }
                        else
                        {
                            _isStatusSuccess = false;
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = SeafarerResources.AccessCodeExpiredMessage;
                        }

                    }, resetBusyIndicator: false);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex,true);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        /// <summary>
        /// Resets a forgotten password with the emailed code, then logs in straight away with the
        /// new password. The checks run in order: the connection flag, a non-empty Code, an integer
        /// Code, then the data connection, and each one stops with an alert.
        /// </summary>
        public async Task ForgottenPasswordAction()
        {

            try
            {
                if (!IsConnectionEnabled)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                if (string.IsNullOrEmpty(Code))
                {
                    IsPopUpDisplayed = true;
                    
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.EnterVerificationCode, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                int code;
                if (!int.TryParse(Code, out code))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidateVerificationCode, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                AllowNavigation = false;
                Busy = true;

                await InvokeAsync(() => Security.ChangePassword(EmailId.Trim(), NewPassword.Trim(), Code.Trim()),
                    async success =>
                    {
                        if (success)
                        {
                            VResponse result = null;
                            // The callback copies the session response into result, which is
                            // tested after the await and stays null unless the callback runs.
                            await InvokeAsync(() => Security.CreateSeafarerSession(EmailId, NewPassword, AppName, AppVersionString),
                            (res) =>
                            {
                                result = res;
                            }, resetBusyIndicator: false);

                            if (!Equals(result, null) && result.Authenticated)
                            {
                                // An authenticated session is persisted: the tokens, the expiry,
                                // the email and the UTC login time are saved as settings, and the
                                // new password is saved encrypted through VAppCrypto with the
                                // trimmed email.
                                _appSettings.TokenApiResponse = result;
                                await _settingService.AddSetting(new AppSetting { SettingName = "vsid", SettingValue = result.AccessToken });
                                await _settingService.AddSetting(new AppSetting { SettingName = "rfid", SettingValue = result.RefreshToken });
                                await _settingService.AddSetting(new AppSetting { SettingName = "expiresin", SettingValue = result.Expires.ToString() });
                                await _settingService.AddSetting(new AppSetting { SettingName = "emailName", SettingValue = EmailId });
                                await _settingService.AddSetting(new AppSetting { SettingName = "loginTime", SettingValue = DateTime.UtcNow.ToString() });
                                await _settingService.SaveSecureLoginKey(VAppCrypto.Encrypt(NewPassword, EmailId.Trim()));

                                // The stored user name is updated and any saved Password property
                                // is removed before the properties are written out.
                                Application.Current.Properties["UserName"] = EmailId;
                                Application.Current.Properties.Remove("Password");
                                await Application.Current.SavePropertiesAsync();

                                _isStatusSuccess = true;
                                StatusVisibility = true;
                                SuccessVisibility = true;
                                UpdateFailed = false;
                                StatusText = SeafarerResources.ForgotPasswordSuccess;
                            }
                            else
                            {
                                // The reset succeeded but the login did not, so this is reported
                                // as an expired code and not counted as success.
                                _isStatusSuccess = false;
                                StatusVisibility = true;
                                SuccessVisibility = false;
                                UpdateFailed = true;
                                StatusText = SeafarerResources.AccessCodeExpiredMessage;
                            }

                        }
                        else
                        {
                            // The reset call itself failed, so the generic error text is shown.
                            StatusVisibility = true;
                            SuccessVisibility = false;
                            UpdateFailed = true;
                            StatusText = SeafarerResources.ErrorMessage;
                        }
                    }, resetBusyIndicator: false);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex,true);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
        }

        /// <summary>
        /// Closes the result panel. After success, the forgot-password flow goes through the terms
        /// and data-consent check, and the other flows open HomePage as the new root. After failure
        /// the panel is only hidden so the user can enter another code.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                if (_isStatusSuccess)
                {
                    if (PageName == "ForgotPasswordPage")
                    {
                        var isAccepted = await ValidateTermsConditionsAndDataConsent();
                    }                      
                    else
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage"));
                }
                else
                    StatusVisibility = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex,true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// Leaves without submitting. From the change flow it goes back to AccountSettingsPage as
        /// root; from any other flow it goes to the login page.
        /// </summary>
        private async Task CloseAction()
        {
            try
            {
                if (PageName == "ChangePasswordPage")
                    await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("AccountSettingsPage"));
                else
                    await Navigation.NavigateAsync("LoginSeafarerPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex,true);
                IsPopUpDisplayed = false;
            }
        }
    }
}
