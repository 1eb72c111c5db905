/*
 * Shows the data consent text handed in by navigation, lets the user tick that it was read, and
 * records the consent through the security service. OnNavigatingTo must run first: it fills HTML
 * and keeps the app summary whose client name and version saveDataConsent sends. Done saves the
 * consent and opens the home page. A failed save shows an alert and stays here. An exception ends
 * the session and returns to the login page, as Close always does. Busy, AllowNavigation and
 * IsPopUpDisplayed from the base class bracket each step and dialog.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class DataConsentPageViewModel : SeafarerBaseViewModel
    {
        #region--Initialization--

        string _html;
        DataConsentResponse _dataConsentResponse;
        /// <summary>
        /// Set only from the "AppSummaryResponse" navigation parameter; saveDataConsent reads its
        /// clientName and clientVersion.
        /// </summary>
        AppSummaryResponse _appSummaryResponse;
        /// <summary>
        /// Both flags are always set together by ReadDataConsentAction, so they hold the same
        /// value.
        /// </summary>
        bool _selectedVal, _readDataConsent;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        DelegateCommand _readDataConsentCommand;
        DelegateCommand _doneCommand;
        DelegateCommand _closeCommand;

        #endregion

        #region--Constructor--
        public DataConsentPageViewModel(ISecurityService security, IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService, ISettingService setting, IAppSettings appSettings)
                                : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
        }
        #endregion
        #region-- Public properties --
        public string HTML
        {
            get { return _html; }
            set { SetProperty(ref _html, value); }
        }
        public DataConsentResponse DataConsentResponse
        {
            get { return _dataConsentResponse; }
            set { SetProperty(ref _dataConsentResponse, value); }
        }
        public bool SelectedVal
        {
            get { return _selectedVal; }
            set { SetProperty(ref _selectedVal, value); }
        }
        public bool IsReadDataConsent
        {
            get { return _readDataConsent; }
            set { SetProperty(ref _readDataConsent, value); }
        }
        public DelegateCommand ReadDataConsentCommand => _readDataConsentCommand ?? (_readDataConsentCommand = new DelegateCommand(() => ReadDataConsentAction()));
        /// <summary>
        /// Enabled only while not Busy and after the consent was marked read; ObservesProperty
        /// re-checks that whenever either property changes, so unticking the box disables Done
        /// again.
        /// </summary>
        public DelegateCommand DoneCommand => _doneCommand ?? (_doneCommand = new DelegateCommand(async () => await saveDataConsent(), () => !Busy && IsReadDataConsent).ObservesProperty(() => Busy).ObservesProperty(() => IsReadDataConsent));
        /// <summary>
        /// Ends the session and leaves for the login page without saving any consent.
        /// </summary>
        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(async () => await NavigateToLogIn()));
        #endregion
        #region-- Overrides --
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                var available = new List<string> { "DataConsent", "DataConsentText", "Done" };
                SetSelectedLanguageByKey(available);
                // Busy and AllowNavigation hold the page while parameters are read; the finally
                // block restores them even when reading throws.
                Busy = true;
                AllowNavigation = false;
                base.OnNavigatingTo(parameters);
                if (parameters != null)
                {
                    // The "as" casts yield null for a value of another type, and a missing key
                    // leaves the earlier value in place.
                    if (parameters.ContainsKey("DataConsentResponse"))
                        DataConsentResponse = parameters["DataConsentResponse"] as DataConsentResponse;
                    if (parameters.ContainsKey("AppSummaryResponse"))
                        _appSummaryResponse = parameters["AppSummaryResponse"] as AppSummaryResponse;
                }
                // Without a consent response HTML keeps its previous value, so an empty page can
                // be shown.
                if (DataConsentResponse != null)
                {
                    HTML = DataConsentResponse.currentConsentContent;
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised while the error is reported and lowered afterwards,
                // the same bracket this class puts around every dialog.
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
        #endregion

        #region--Commands--
        /// <summary>
        /// Toggles the read state: false becomes true and true becomes false, with SelectedVal
        /// following, and returns the new state; on an exception it clears Busy and returns false.
        /// </summary>
        bool ReadDataConsentAction()
        {
            try
            {
                if (!IsReadDataConsent)
                {
                    IsReadDataConsent = true;
                    SelectedVal = true;
                    return IsReadDataConsent;
                }
                else
                {
                    IsReadDataConsent = false;
                    SelectedVal = false;
                    return IsReadDataConsent;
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
        /// <summary>
        /// Checks connectivity, sends the client name and version as the consent details, and
        /// reports success by returning true after navigating home.
        /// </summary>
        async Task<bool> saveDataConsent()
        {
            try
            {
                Busy = true;
                AllowNavigation = false;

                // Offline, nothing is sent; the early return still passes through finally, which
                // resets Busy and AllowNavigation.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync("Information", "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }
                var details = new Dictionary<string, object>();
                details.Add("ClientApplicationName", _appSummaryResponse.clientName);
                details.Add("ClientApplicationVersion", _appSummaryResponse.clientVersion);
                bool result = false;
                // InvokeAsync hands the service result to the callback; if it is never called,
                // result stays false and the failure alert follows.
                await InvokeAsync(() => Security.SaveDataConsentPolicy(details), res => result = res);

                if (result)
                {
                    await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot(nameof(PageLibrary.HomePage)));
                    return true;
                }
                else
                {
                    IsPopUpDisplayed = true;
                    // A false result keeps the user on this page with the consent still ticked, so
                    // Done can be tried again.
                    await _pageDialogService.DisplayAlertAsync("Login Error", "User credentials could not be authenticated", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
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
            finally
            {
                Busy = false;
                AllowNavigation = true;
            }


        }
        async Task NavigateToLogIn()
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
            // Placed after the try/catch so Busy is cleared whether navigation succeeded or the
            // error was reported.
            Busy = false;
        }
        #endregion
    }
}
