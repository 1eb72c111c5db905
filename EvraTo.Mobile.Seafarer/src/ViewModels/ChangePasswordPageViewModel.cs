/*
 * Lets a signed-in user change their password in two stages. On arrival it fetches the password
 * rule description for display. On submit it checks the three fields locally, compares the old
 * password with the one kept on the device, and asks the server to validate the new one. Only
 * after the server accepts it does it navigate to VerificationCodePage, carrying the old and new
 * passwords and the page name. A rejected password triggers a second rule fetch so that the
 * server's rule text can be shown as the error.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;
using System.Threading.Tasks;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Utility;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ChangePasswordPageViewModel : SeafarerBaseViewModel
    {
        string _newPasswordRule;
        string _oldPassword;
        string _newPassword;
        string _confirmNewPassword;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private DelegateCommand _submitCommand;
        public ChangePasswordPageViewModel(IExceptionService exService, ISecurityService securityService,
           INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ISettingService setting, IAppSettings appSettings)
       : base(exService, securityService, navigationService, eventAggregator)
        {

            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
        }

        /// <summary>
        /// Holds the text of the server's password rule for display. It is set from the rule
        /// description after the page is navigated to.
        /// </summary>
        public string NewPasswordRule
        {
            get => _newPasswordRule;
            set
            {
                SetProperty(ref _newPasswordRule, value);
            }
        }
        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                SetProperty(ref _oldPassword, value);
            }
        }
        public string NewPassword
        {
            get => _newPassword;

            set
            {
                SetProperty(ref _newPassword, value);
            }
        }
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;

            set
            {
                SetProperty(ref _confirmNewPassword, value);
            }
        }

        /// <summary>
        /// Enabled only while not Busy and while all three fields are non-empty. Each
        /// ObservesProperty re-raises CanExecuteChanged when its property changes, so typing or a
        /// Busy change updates the button at once.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(async () => await SubmitAction(),
                      () => { return !Busy && !string.IsNullOrEmpty(OldPassword) && !string.IsNullOrEmpty(NewPassword) && !string.IsNullOrEmpty(ConfirmNewPassword); })
        .ObservesProperty(() => Busy)
        .ObservesProperty(() => OldPassword)
        .ObservesProperty(() => NewPassword)
        .ObservesProperty(() => ConfirmNewPassword));

        /// <summary>
        /// This is async void as a navigation override, so the page can appear before the rule text
        /// arrives.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>() { "ChangePassword", "CurrentPassword", "NewPassword", "Submit" };
            SetSelectedLanguageByKey(keys);
            await GetPasswordRegEx();
        }

        /// <summary>
        /// When offline, it clears Busy and returns without an alert, leaving NewPasswordRule as it
        /// was. A null rule from the server shows a Try Again error instead.
        /// </summary>
        public async Task GetPasswordRegEx()
        {
            Busy = true;
            if (!IsConnectionEnabled)
            {
                Busy = false;
                return;
            }

            await InvokeAsync(() => Security.GetPasswordRegEx(),
                async (regEx) =>
                {
                    if (regEx != null)
                    {
                        NewPasswordRule = regEx.Description;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }, null);

            Busy = false;
        }
        /// <summary>
        /// The checks run in a fixed order, and each failure shows one alert and stops. The order
        /// is session timeout, the three empty-field checks, old password match, new equals
        /// confirm, new differs from old, then connectivity. Every early return happens before Busy
        /// and AllowNavigation are set, so skipping the resets after the catch leaves nothing
        /// changed.
        /// </summary>
        private async Task SubmitAction()
        {
            string pwd = string.Empty;
            try
            {
                if (App.IsSessionOut)
                    return;
                // These checks repeat the CanExecute condition but give a specific message for
                // each missing field.
                if (string.IsNullOrEmpty(OldPassword))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.MissingPassword, SeafarerResources.EnterOldPassword, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (string.IsNullOrEmpty(NewPassword))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.MissingPassword, SeafarerResources.EnterNewPassword, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (string.IsNullOrEmpty(ConfirmNewPassword))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.ConfirmPassword, SeafarerResources.ConfirmNewPassword, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // The current password comes from the app's Properties store when present.
                // Otherwise VAppCrypto decrypts it from the secure login key setting, using the
                // trimmed latest-user setting value.
                if (Application.Current.Properties.ContainsKey("Password"))
                    pwd = Convert.ToString(Application.Current.Properties["Password"]);
                else
                {
                    var SecureKeySetting = await _settingService.GetSecureLoginKey();
                    var lastlogin = await _settingService.GetSettingForLatestUser();
                    var lastUser = lastlogin?.SettingValue;
                    pwd = VAppCrypto.Decrypt(SecureKeySetting.SettingValue, lastUser.Trim());
                }

                // Comparisons here trim both sides, so " abc " and "abc" count as equal.
                if (!pwd.Trim().Equals(OldPassword.Trim()))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.PasswordsDontMatch, SeafarerResources.OldPasswordMismatchMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (!NewPassword.Trim().Equals(ConfirmNewPassword.Trim()))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.PasswordsDontMatch, SeafarerResources.PasswordMisMatch, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // New and confirm already match after trimming, so comparing old with confirm is
                // the same as comparing old with new. For example, old "abc" with new "abc " is
                // rejected here.
                if (OldPassword.Trim().Equals(ConfirmNewPassword.Trim()))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Alert, SeafarerResources.SamePasswordRule, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.PopupDialogGeneralInfo, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                AllowNavigation = false;
                Busy = true;
                Status = SeafarerResources.ActivityIndicatorStatus;
                // The access token from the stored token response is copied onto Security before
                // the validation call. If no response is stored, the token is set to null.
                Security.Token = _appSettings.TokenApiResponse?.AccessToken;

                // The server validates the trimmed new password. On success, the old and new
                // values are handed to VerificationCodePage untrimmed. On failure, the rule is
                // fetched again so its description can be shown as the error, or Try Again if none
                // comes back.
                await InvokeAsync(() => Security.ValidatePassword(NewPassword.Trim()),
                    async (success) =>
                    {
                        if (success)
                        {
                            NavigationParameters navParams = new NavigationParameters();
                            navParams.Add("OldPassword", OldPassword);
                            navParams.Add("NewPassword", NewPassword);
                            navParams.Add("PageName", "ChangePasswordPage");
                            await Navigation.NavigateAsync("VerificationCodePage", navParams);
                        }
                        else
                        {
                            await InvokeAsync(() => Security.GetPasswordRegEx(),
                            async (regEx) =>
                            {
                                if (regEx != null)
                                {
                                    IsPopUpDisplayed = true;
                                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, regEx.Description, SeafarerResources.ButtonOk);
                                    IsPopUpDisplayed = false;
                                }
                                else
                                {
                                    IsPopUpDisplayed = true;
                                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                    IsPopUpDisplayed = false;
                                }
                            }, null);
                        }
                    }, null);

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                // Errors go to the exception service. Because the catch does not return, the
                // resets below still run afterwards.
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }
    }
}
