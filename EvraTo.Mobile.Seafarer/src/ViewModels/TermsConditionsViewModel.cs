/*
 * Drives the terms-and-conditions screen. On navigation it takes the terms, data consent and app
 * summary responses from the navigation parameters and shows the terms content as HTML. A toggle
 * command flips the read flag, and the done command stays disabled until the terms are marked read
 * and nothing is busy. Done saves acceptance with the client name and version, then opens the data
 * consent page or the home page; an exception there ends the session and returns to login. Close
 * ends the session and returns to login.
 */
#region Includes

using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

#endregion Includes

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class TermsConditionsViewModel : SeafarerBaseViewModel
    {
        #region Fields

        private string _html;

        private TermsConditionsResponse _termsAndConditionsResponse;
        /// <summary>
        /// Both responses are only set when their key is in the navigation parameters; saving reads
        /// from both, so they must have been passed in.
        /// </summary>
        private DataConsentResponse _dataConsentResponse;
        private AppSummaryResponse _appSummaryResponse;
        private bool _selectedVal;
        /// <summary>
        /// Backs IsRead, which gates DoneCommand.
        /// </summary>
        private bool _read;

        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;

        private DelegateCommand _readTermsConditionsCommand;
        private DelegateCommand _doneCommand;
        private DelegateCommand _closeCommand;

        #endregion Fields

        #region Ctor

        public TermsConditionsViewModel(ISecurityService security,
            IPageDialogService pageDialogService,
            IExceptionService ex,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISettingService setting,
            IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Raw terms markup for the view, copied from currentTermsConditionsContent when the page
        /// is entered.
        /// </summary>
        public string HTML { get => _html; set => SetProperty(ref _html, value); }

        public TermsConditionsResponse TermsConditionsResponse { get => _termsAndConditionsResponse; set => SetProperty(ref _termsAndConditionsResponse, value); }
        /// <summary>
        /// Always set together with IsRead by ReadTermsConditionsAction, so the two stay equal.
        /// </summary>
        public bool SelectedVal { get => _selectedVal; set => SetProperty(ref _selectedVal, value); }
        public bool IsRead { get => _read; set => SetProperty(ref _read, value); }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Created once on first access; the bool returned by the action is discarded.
        /// </summary>
        public DelegateCommand ReadTermsConditionsCommand => _readTermsConditionsCommand ?? (_readTermsConditionsCommand = new DelegateCommand(() => ReadTermsConditionsAction()));

        /// <summary>
        /// ObservesProperty re-checks CanExecute whenever Busy or IsRead change. With IsRead true
        /// and Busy false the button enables; once saving sets Busy true it disables again,
        /// blocking a second submission.
        /// </summary>
        public DelegateCommand DoneCommand => _doneCommand ?? (_doneCommand = new DelegateCommand(async () => await saveTermsandConditions(), () => !Busy && IsRead).ObservesProperty(() => Busy).ObservesProperty(() => IsRead));

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(async () => await NavigateToLogIn()));

        #endregion Commands

        #region Navigations

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                // Setup runs with Busy set and navigation blocked; the finally block restores both
                // even if reading parameters throws.
                Busy = true;
                AllowNavigation = false;
                base.OnNavigatingTo(parameters);
                //For language
                List<string> keys = new List<string>
                {
                    "TermsConditionsTitle",
                     "TermsConditionsText",
                    "Done"
                };

                // Loads the localized text for the title, body and button keys.
                SetSelectedLanguageByKey(keys);

                if (parameters != null)
                {
                    // The `as` cast gives null when the stored value is another type, which leaves
                    // HTML unset below.
                    if (parameters.ContainsKey("TermsConditionsResponse"))
                        TermsConditionsResponse = parameters["TermsConditionsResponse"] as TermsConditionsResponse;
                    if (parameters.ContainsKey("DataConsentResponse"))
                        _dataConsentResponse = parameters["DataConsentResponse"] as DataConsentResponse;
                    if (parameters.ContainsKey("AppSummaryResponse"))
                        _appSummaryResponse = parameters["AppSummaryResponse"] as AppSummaryResponse;
                }

                if (TermsConditionsResponse != null)
                {   
                    HTML = TermsConditionsResponse.currentTermsConditionsContent;
                }
            }
            catch (Exception ex)
            {
                // The pop-up flag is raised only while the error is reported.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
                AllowNavigation = true;
            }
        }
        #endregion Navigations

        #region Methods
        private bool ReadTermsConditionsAction()
        {
            try
            {
                // Each tap flips the state: unread becomes read and read becomes unread, returning
                // the new value.
                if (IsRead == false)
                {
                    IsRead = true;
                    SelectedVal = true;
                    return IsRead;
                }
                else
                {
                    IsRead = false;
                    SelectedVal = false;
                    return IsRead;
                }
            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        private async Task<bool> saveTermsandConditions()
        {
            try
            {
                Busy = true;
                // Checked before any request; Busy is reset here because this method has no
                // finally block.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync("Information", "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return false;
                }

                // Identifies the client app to the save call, using the summary passed in on
                // navigation.
                Dictionary<string, object> details = new Dictionary<string, object>();
                details.Add("ClientApplicationName", _appSummaryResponse.clientName);
                details.Add("ClientApplicationVersion", _appSummaryResponse.clientVersion);

                bool result = false;
                // The callback copies the service result out; if it never runs, result stays false
                // and the failure alert is shown.
                await InvokeAsync(() => Security.SaveTermsConditions(details), res =>
                {
                    result = res;
                });

                if (result == true)
                {
                    // When the current consent is not yet confirmed, both responses are forwarded
                    // so the consent page can continue the flow; otherwise the home page is opened
                    // as a new root.
                    if (!_dataConsentResponse.hasConfirmedCurrentConsent)
                    {
                        NavigationParameters navParams = new NavigationParameters();
                        navParams.Add("DataConsentResponse", _dataConsentResponse);
                        navParams.Add("AppSummaryResponse", _appSummaryResponse);

                        await Navigation.NavigateAsync("DataConsentPage", navParams);
                    }
                    else
                    {
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot("HomePage"));
                    }

                    return true;
                }

                // A false result from the save is reported to the user as an authentication
                // failure.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync("Login Error", "User credentials could not be authenticated", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                Busy = false;

                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged, a generic try-later alert is shown, and the user is
                // sent back to login with the session ended.
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgainLater, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                await Security.EndSession();
                await Navigation.NavigateAsync("LoginSeafarerPage");
                return false;
            }
        }

        /// <summary>
        /// Backs CloseCommand: ends the session before going to login, so the terms are left
        /// unaccepted.
        /// </summary>
        private async Task NavigateToLogIn()
        {
            try
            {
                Busy = true;
                await Security.EndSession();
                await Navigation.NavigateAsync("LoginSeafarerPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            // Sits after the try/catch, so Busy is cleared whether navigation succeeded or threw.
            Busy = false;
        }

        #endregion Methods
    }
}
