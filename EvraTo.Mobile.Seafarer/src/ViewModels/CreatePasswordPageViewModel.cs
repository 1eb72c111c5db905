/*
 * Drives the create-password step of account sign-up. On navigation it localises its labels,
 * copies the date of birth, email, crew id and page name passed in, and fetches the password rule
 * text to show. Submitting checks connectivity, then that both fields are filled and match after
 * trimming, then asks the security service to validate the trimmed password. On success, the
 * collected values plus the new password go to the verification page; on rejection, the rule is
 * fetched again and shown in an error alert. Busy gates the submit command, and IsPopUpDisplayed
 * is raised around each alert and each logged exception.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CreatePasswordPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _dialogService;
        private DelegateCommand _createPasswordCommand;
        private string _password;
        private string _confirmPassword;
        private string _dob;
        private string _emailId;
        private string _pageName;
        /// <summary>
        /// Rule description from the server, shown as guidance; it stays null when the device is
        /// offline or the server returns no rule.
        /// </summary>
        private string _newPasswordRule;
        private string _crewId;
        private DelegateCommand _createPasswordCloseCommand;
        /// <summary>
        /// Only the dialog service is kept here; the other services are handed to the base view
        /// model, which exposes them as Security, Navigation and Exception.
        /// </summary>
        public CreatePasswordPageViewModel(IExceptionService exService, IPageDialogService dialogService, ISecurityService securityService, INavigationService navigationService, Prism.Events.IEventAggregator eventAggregator)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = dialogService;
        }

        public DelegateCommand CreatePasswordCommand
        {
            get
            {
                // The command is built once on first read. It can run only when not Busy and both
                // fields are non-blank. ObservesProperty re-evaluates that whenever Busy, Password
                // or ConfirmPassword changes, so typing "a" into both boxes enables it at once,
                // and setting Busy disables it during the rule fetch.
                return _createPasswordCommand
                    ?? (_createPasswordCommand = new DelegateCommand(
                        async () => await CreatePasswordAction(), () => !Busy && !string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(ConfirmPassword))
                    .ObservesProperty(() => Busy)
                    .ObservesProperty(() => Password)
                    .ObservesProperty(() => ConfirmPassword));
            }
        }

        /// <summary>
        /// Close always goes to the login page rather than back in the stack.
        /// </summary>
        public DelegateCommand CreatePasswordCloseCommand { get => _createPasswordCloseCommand ?? (_createPasswordCloseCommand =
                    new DelegateCommand(async () => await GoBackCommandAction())); }

        public string NewPasswordRule { get { return _newPasswordRule; } set { SetProperty(ref _newPasswordRule, value); } }
        public string PageName { get { return _pageName; } set { SetProperty(ref _pageName, value); } }
        public string ConfirmPassword { get { return _confirmPassword; } set { SetProperty(ref _confirmPassword, value); } }
        public string Password { get { return _password; } set { SetProperty(ref _password, value); } }
        public string Dob { get { return _dob; } set { SetProperty(ref _dob, value); } }
        public string EmailId { get { return _emailId; } set { SetProperty(ref _emailId, value); } }

        public string CrewId
        {
            get => _crewId;
            set => SetProperty(ref _crewId, value);
        }

        /// <summary>
        /// Because this override is async void, navigation does not wait for the rule fetch, so the
        /// page can show before NewPasswordRule is filled.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            var keys = new System.Collections.Generic.List<string>
            {
               "Close","AppName","WelcomeMsgTalneNor","CreatePassword","EnterPasswordPlaceholder","Submit","Error","TryAgain","ButtonOk","PopupDialogGeneralInfo","CommonNoInternetConenction","ForgotPassword","EnterNewPassword","ConfirmNewPassword","Alert","PasswordMisMatch"
            };
            // The key list holds every key this class later passes to GetDynamicStringByKey, so
            // alerts can look up their text.
            SetSelectedLanguageByKey(keys);
            // Each key is checked on its own, so a missing one leaves that property as it was
            // (null on a new instance).
            if (parameters != null)
            {
                if (parameters.ContainsKey("DOB"))
                {
                    Dob = parameters.GetValue<string>("DOB");
                }
                if (parameters.ContainsKey("EmailId"))
                {
                    EmailId = parameters.GetValue<string>("EmailId");
                }
                if (parameters.ContainsKey("CrewId"))
                {
                    CrewId = parameters.GetValue<string>("CrewId");
                }
                if (parameters.ContainsKey("PageName"))
                {
                    PageName = parameters.GetValue<string>("PageName");
                }
            }
            // The rule is fetched only after the parameters are copied.
            await GetPasswordRegEx();
        }

        /// <summary>
        /// Busy is held for the whole fetch, which keeps the submit command disabled. When offline,
        /// it returns quietly without an alert, leaving NewPasswordRule unset.
        /// </summary>
        public async Task GetPasswordRegEx()
        {
            Busy = true;
            if (!IsConnectionEnabled)
            {
                Busy = false;
                return;
            }
            await InvokeAsync<PasswordRegExResponse>(() => Security.GetPasswordRegEx(),
                    async regEx =>
                    {
                        // A non-null response supplies the rule text; a null one produces a
                        // generic try-again alert instead.
                        if (regEx != null)
                        {
                            NewPasswordRule = regEx.Description;
                        }
                        else
                        {
                            // If showing the alert itself throws, the error is logged through the
                            // exception service and not rethrown.
                            try
                            {
                                IsPopUpDisplayed = true;
                                await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("TryAgain"), GetDynamicStringByKey("ButtonOk"));
                                IsPopUpDisplayed = false;
                            }
                            catch (Exception ex)
                            {
                                IsPopUpDisplayed = true;
                                Exception.Error(GetType().Name, ex);
                                IsPopUpDisplayed = false;
                            }
                        }
                    });
            // Busy is cleared once InvokeAsync returns, whether or not a rule arrived.
            Busy = false;
        }

        /// <summary>
        /// Navigation failures are logged rather than surfaced to the user.
        /// </summary>
        private async Task GoBackCommandAction()
        {
            try
            {
                await Navigation.NavigateAsync("LoginSeafarerPage");
            }

            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// The checks run in a fixed order (connection, password, confirmation, match), and the
        /// first one that fails shows its alert and stops. Only when all four pass is the server
        /// asked to validate the password.
        /// </summary>
        private async Task CreatePasswordAction()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("PopupDialogGeneralInfo"), GetDynamicStringByKey("CommonNoInternetConenction"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                if (string.IsNullOrEmpty(Password))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("ForgotPassword"), GetDynamicStringByKey("EnterNewPassword"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                if (string.IsNullOrEmpty(ConfirmPassword))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("ForgotPassword"), GetDynamicStringByKey("ConfirmNewPassword"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }

                // Both sides are trimmed, so "abc " matches "abc". String.Equals is ordinal and
                // case-sensitive, so "Abc" does not match "abc".
                if (!Password.Trim().Equals(ConfirmPassword.Trim()))
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Alert"), GetDynamicStringByKey("PasswordMisMatch"), GetDynamicStringByKey("ButtonOk"));
                    IsPopUpDisplayed = false;
                    return;
                }
                // The server checks the trimmed password; a true result means it meets the rule.
                await InvokeAsync<bool>(() => Security.ValidatePassword(Password.Trim()),
                    async success =>
                    {
                        if (success)
                        {
                            var navParams = new NavigationParameters();
                            navParams.Add("EmailId", EmailId);
                            navParams.Add("DOB", Dob);
                            navParams.Add("NewPassword", Password);
                            navParams.Add("CrewId", CrewId);
                            // PageName is sent as the fixed value "CreateUserAccountPage",
                            // whatever PageName this page received.
                            navParams.Add("PageName", "CreateUserAccountPage");
                            await Navigation.NavigateAsync("CreateAccountVerificationPage", navParams);
                        }
                        else
                        {
                            // On rejection, the rule is fetched again so the alert can show the
                            // current rule description as the reason; without a rule, the generic
                            // try-again text is shown.
                            await InvokeAsync<PasswordRegExResponse>(() => Security.GetPasswordRegEx(),
                                async regEx =>
                                {
                                    if (regEx != null)
                                    {
                                        IsPopUpDisplayed = true;
                                        await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), regEx.Description, GetDynamicStringByKey("ButtonOk"));
                                        IsPopUpDisplayed = false;
                                    }
                                    else
                                    {
                                        IsPopUpDisplayed = true;
                                        await _dialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"), GetDynamicStringByKey("TryAgain"), GetDynamicStringByKey("ButtonOk"));
                                        IsPopUpDisplayed = false;
                                    }
                                });
                        }
                    });
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged through the exception service, and
                // no alert is shown for it.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
    }
}
