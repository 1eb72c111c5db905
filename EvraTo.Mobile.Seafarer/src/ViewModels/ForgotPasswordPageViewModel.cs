/*
 * Lets a user choose a new password after forgetting the old one, then hands it on to code
 * verification. On arrival it takes the email from the navigation parameters and fetches the
 * password rule description for display. The submit command checks connectivity, that both entries
 * are present and that they match, then asks the security service to validate the trimmed
 * password. A valid password leads to VerificationCodePage with the email and new password. An
 * invalid one re-fetches the rule and shows its description as the error. Closing navigates to the
 * login page.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ForgotPasswordPageViewModel : SeafarerBaseViewModel
    {
        #region Private Members
        private string _newPasswordRule;

        private readonly IPageDialogService _dialogService;

        private DelegateCommand _forgottenPasswordCommand;

        private string _password;

        private string _confirmPassword;

        private string _sourcePage;
        /// <summary>
        /// Taken from the "EmailId" navigation parameter and forwarded to VerificationCodePage; it
        /// stays null if the caller did not send it.
        /// </summary>
        private string _emailId;
        private DelegateCommand _closeForgotPasswordCommand;
        #endregion

        #region Public Members
        public string NewPasswordRule { get => _newPasswordRule; set => SetProperty(ref _newPasswordRule, value); }
        public string SourcePage { get => _sourcePage; set => SetProperty(ref _sourcePage, value); }
        public string ConfirmPassword { get => _confirmPassword; set => SetProperty(ref _confirmPassword, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        /// <summary>
        /// Enabled only when not Busy and both entries are non-empty; the ObservesProperty calls
        /// re-check that condition whenever Busy, Password or ConfirmPassword changes.
        /// </summary>
        public DelegateCommand ForgottenPasswordCommand => _forgottenPasswordCommand ?? (_forgottenPasswordCommand = new DelegateCommand(async () => await ForgottenPasswordAction(), () => !Busy && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ConfirmPassword)).ObservesProperty(() => Busy).ObservesProperty(() => Password).ObservesProperty(() => ConfirmPassword));
        public DelegateCommand CloseForgotPasswordCommand => _closeForgotPasswordCommand ?? (_closeForgotPasswordCommand = new DelegateCommand(async () => await CloseForgotPasswordAction()));
       
        #endregion

        #region Constructor
        public ForgotPasswordPageViewModel(IExceptionService exService, IPageDialogService dialogService,
            ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = dialogService;
        }
        #endregion

        #region Public Methods
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>()
            {
                "ForgotYourPwd",
                "NewPassword",
                "Submit"
            };
            SetSelectedLanguageByKey(keys);

            // A null parameters object or a missing "EmailId" key leaves _emailId unchanged.
            if (parameters != null)
            {
                if (parameters.ContainsKey("EmailId"))
                    _emailId = parameters.GetValue<string>("EmailId");                
            }

            // This call is awaited here, but OnNavigatedTo is async void, so its caller does not
            // wait for the rule to load.
            await GetPasswordRegEx();

        }

        /// <summary>
        /// Get Password Regex
        /// </summary>
        /// <returns></returns>
        public async Task GetPasswordRegEx()
        {
            Busy = true;
            // Without a connection the method returns silently and NewPasswordRule keeps its
            // previous value; Busy is cleared on both paths.
            if (!IsConnectionEnabled)
            {
                Busy = false;
                return;
            }
            await InvokeAsync(() => Security.GetPasswordRegEx(), async regEx =>
            {
                // A null rule from the service shows a generic try-again alert instead of a
                // description.
                if (regEx != null)
                {
                    NewPasswordRule = regEx.Description;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            });
            Busy = false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Forgot Password Action
        /// </summary>
        /// <returns></returns>
        private async Task ForgottenPasswordAction()
        {
            // Each failed check shows one alert and sends no request. Because the checks run in
            // order, an empty Password is reported before an empty ConfirmPassword.
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.PopupDialogGeneralInfo, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                else if (string.IsNullOrEmpty(Password))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.ForgotPassword, SeafarerResources.EnterNewPassword, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                else if (string.IsNullOrEmpty(ConfirmPassword))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.ForgotPassword, SeafarerResources.ConfirmNewPassword, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
                else if (!Password.Trim().Equals(ConfirmPassword.Trim()))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Alert, SeafarerResources.PasswordMisMatch, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }                  
                else
                {
                    Busy = true;
                    await InvokeAsync(() => Security.ValidatePassword(Password.Trim()), async success =>
                    {
                        if (success)
                        {
                            // NewPassword carries ConfirmPassword as typed, without trimming, and
                            // PageName names this page as the sender.
                            NavigationParameters navParams = new NavigationParameters
                            {
                                { "EmailId", _emailId },
                                { "NewPassword", ConfirmPassword },
                                {"PageName", "ForgotPasswordPage" }
                            };
                            await Navigation.NavigateAsync("VerificationCodePage", navParams);
                        }
                        else
                        {
                            // On rejection the rule is fetched again so the alert shows its
                            // current description.
                            await InvokeAsync(() => Security.GetPasswordRegEx(), async regEx =>
                            {
                                if (regEx != null)
                                {
                                    IsPopUpDisplayed = true;
                                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, regEx.Description, SeafarerResources.ButtonOk);
                                    IsPopUpDisplayed = false;
                                }                                    
                                else
                                {
                                    IsPopUpDisplayed = true;
                                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                    IsPopUpDisplayed = false;
                                }
                                   
                            });
                        }
                    });
                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Navigate user to login page on close of forgot password page
        /// </summary>
        /// <returns></returns>
        private async Task CloseForgotPasswordAction()
        {
            // Closing always goes to LoginSeafarerPage whatever SourcePage holds; a navigation
            // failure is logged through the exception service.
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
        #endregion
    }
}
