/*
 * Collects an email address and a date of birth for a new account and checks that the date parses
 * in one of several day-first formats. It then asks the security service whether a matching crew
 * record exists. On a successful result, the date, email, a fixed page name and the crew id from
 * the result go to the create-password page; otherwise, or when the date does not parse, an alert
 * is shown. Back returns to the login page and Help opens a web page in the system browser, while
 * Busy gates the send command.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class CreateUserAccountPageViewModel : SeafarerBaseViewModel
    {
        string _dateOfBirth;

        /// <summary>
        /// Backing field for EmailId, declared public, so it can be changed without raising a
        /// property change.
        /// </summary>
        public string _emailId;

        DelegateCommand _sendCommand;
        private DelegateCommand _goBackActionCommand;
        private DelegateCommand _helpCommand;
        private readonly IPageDialogService _pageDialogService;
        public CreateUserAccountPageViewModel(IExceptionService exService, IPageDialogService pageDialogService,
           ISecurityService securityService, INavigationService navigationService, Prism.Events.IEventAggregator eventAggregator)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            // Starting with an empty date keeps the send command disabled until the user types
            // one.
            DateOfBirth = string.Empty;
        }

        public string DateOfBirth { get => _dateOfBirth; set => SetProperty(ref _dateOfBirth, value); }

        public string EmailId { get => _emailId; set => SetProperty(ref _emailId, value); }

        public DelegateCommand SendCommand
        {
            get
            {
                // Built once. It can run only when not Busy and both the date and the email are
                // non-blank; ObservesProperty re-evaluates that whenever any of the three changes.
                return _sendCommand
                    ?? (_sendCommand = new DelegateCommand(
                        async () => await SendAction(), () => !Busy && !string.IsNullOrWhiteSpace(DateOfBirth) && !string.IsNullOrWhiteSpace(EmailId))
                    .ObservesProperty(() => Busy)
                    .ObservesProperty(() => DateOfBirth)
                    .ObservesProperty(() => EmailId));
            }
        }

        public DelegateCommand GoBackActionCommand => _goBackActionCommand ?? (_goBackActionCommand = new DelegateCommand(async () => await BackActionCommand()));

        public DelegateCommand HelpCommand => _helpCommand ?? (_helpCommand = new DelegateCommand(async () => await GoToHelpPageCommand()));

        /// <summary>
        /// Navigation errors are logged, not shown.
        /// </summary>
        private async Task BackActionCommand()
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
        /// The address is fixed. The system-preferred mode lets the platform choose an in-app or
        /// external browser, and failures are logged.
        /// </summary>
        private async Task GoToHelpPageCommand()
        {
            try
            {
                var Url = new UriBuilder("https://support.helpdesk.example/").Uri;
                await Browser.OpenAsync(Url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// This page only localises labels on arrival and reads no navigation parameters.
        /// </summary>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var keys = new List<string>
            {
               "GoBack","AppName","WelcomeMsgTalneNor","CreateAccountLable","CreateAccountInfo","DateOfBirth","VerificationPin","MailPlaceholder","SendCode"
            };
            SetSelectedLanguageByKey(keys);
        }

        /// <summary>
        /// The connection check runs before Busy is set, so the early return needs no Busy reset.
        /// </summary>
        private async Task SendAction()
        {
            Result<string> response = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(EvraTo.Mobile.Seafarer.Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            try
            {
                Busy = true;
                // All formats are day/month/year with slashes. "5/3/1990" matches d/M/yyyy and
                // gives 5 March 1990. "05/03/90" matches dd/MM/yy, and the invariant calendar's
                // two-digit-year rule makes that 1990. Dashes, an ISO-style "1990-03-05", or
                // surrounding spaces (DateTimeStyles.None) do not parse.
                var formats = new[] { "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };

                if (DateTime.TryParseExact(DateOfBirth, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var Dob))
                {
                    // The parsed DateTime is sent to the server, not the typed string.
                    await InvokeAsync<Result<string>>(() => Security.ValidateCrewMemberRecord(EmailId, Dob),
                        async resp =>
                        {
                            // A null result and a result with Success false are treated the same:
                            // an alert is shown.
                            if (!object.Equals(resp, null) && resp.Success)
                            {
                                response = resp;
                                // DOB is forwarded as the typed string, and CrewId comes from the
                                // Results field of the successful response.
                                var navParams = new NavigationParameters
                                {
                                    { "DOB", DateOfBirth },
                                    { "EmailId", EmailId },
                                    { "PageName", "CreateUserAccountPage" },
                                    {"CrewId", response.Results }
                                };
                                await Navigation.NavigateAsync("CreatePasswordPage", navParams);
                            }
                            else
                            {
                                // Busy is cleared before the alert so the send command becomes
                                // usable again.
                                Busy = false;
                                IsPopUpDisplayed = true;
                                await _pageDialogService.DisplayAlertAsync("Information", EvraTo.Mobile.Seafarer.Resources.SeafarerResources.CreateAccrountError, EvraTo.Mobile.Seafarer.Resources.SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                                return;
                            }
                        });
                }
                else
                {
                    // A date that does not match any format never reaches the server.
                    Busy = false;
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(EvraTo.Mobile.Seafarer.Resources.SeafarerResources.Error, EvraTo.Mobile.Seafarer.Resources.SeafarerResources.IncorrectDateFormatErrorMsg, EvraTo.Mobile.Seafarer.Resources.SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }
            catch (Exception ex)
            {
                // Busy is cleared in the exception path too, so the command is not left disabled.
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

    }
}
