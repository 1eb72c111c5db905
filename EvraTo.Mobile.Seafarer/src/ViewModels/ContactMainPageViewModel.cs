/*
 * Backs the contact and account settings page: on navigation it loads the crew member, primary
 * address, countries, states and airports through ICrewService and turns them into display strings
 * for binding. It also localizes the page labels by writing translated strings into
 * Application.Current.Resources, and it stores the language choice in the "languageKey" and
 * "languageVariation" application properties, which ChangeLang, OnNavigatedTo and SaveLanguage all
 * read or write. Office mode and biometric preferences are persisted through ISettingService. The
 * _isPageLoad flag is shared by OnNavigatedTo, OnNavigatedFrom and OfficeMode so that a toggle
 * raised by binding a stored value is told apart from a user's tap. Busy, set by Refresh and the
 * navigation actions, disables most commands while work is in progress.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ContactMainPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Top page of the navigation stack, captured in OnNavigatingTo; OnNavigatedTo checks its
        /// type to decide whether to trim verification pages from the stack.
        /// </summary>
        Xamarin.Forms.Page _page;
        private CrewPrimaryAddressDetailsResponse _primaryAddress;
        private MasterPageViewModel _masterPage;
        private CrewMemberDetails _seafarer;
        private readonly ICrewService _crewService;
        private DelegateCommand _editContactDetais;
        private DelegateCommand _addEditAirportCommand;
        private DelegateCommand _changePasswordCommand;
        private DelegateCommand _saveLanguageCommand;
        private DelegateCommand _toggleCommand;
        private readonly IPageDialogService _dialogService;
        private readonly IAppSettings _appSettings;
        private bool _officeModeEnabled;
        private readonly ISettingService _settingService;
        private OfficeMode _officeModeSettings;
        private DelegateCommand _changeEmailCommand;
        private OfficeModePopUp _officeModePopup;
        /// <summary>
        /// True while the office mode toggle reflects a stored value rather than a user action;
        /// OfficeMode opens the popup only when this is false, and clears it after every run.
        /// </summary>
        private bool _isPageLoad;
        /// <summary>
        /// Never reset, so stack clearing in OnNavigatedTo runs at most once for the life of this
        /// view model.
        /// </summary>
        private bool _isStackClearingStarted = false;
        /// <summary>
        /// Filled by Refresh and handed unchanged to UpdateContactDetailsPage.
        /// </summary>
        private List<CountriesResponse> _countries;
        private string _country;
        private string _state;
        private readonly INotificationService _notificationService;
        private readonly IBiometric _biometric;
        private readonly IChatService _chatService;
        private readonly INotificationManager _notificationManager;

        private readonly ILanguageService _languageService;
        private List<GatewayAirport> _gatewayAirport;
        private GatewayAirport _selectedGatewayAirport;
        private Language _selectedLanguageItem;
        private List<Language> _language;
        private string _gatewayAirportName;
        private bool _isAirportListAvailable;
        private string _internationalAirportName;
        /// <summary>
        /// Empty string when the last Refresh found no international airport, null before any
        /// Refresh; passed to AddEditAirportPage.
        /// </summary>
        private string _internationalAirportId;
        private string _domesticAirportName;
        private string _airportCountryId;
        private bool _isBiometricAvailable;
        private bool _usesBiometricAuthentication;
        private DelegateCommand _usesBiometricAuthenticationCommand;
        /// <summary>
        /// Only stores the services. The connectivity check is posted to the main thread without
        /// being awaited, so the constructor returns at once and any alert appears later from the
        /// UI thread.
        /// </summary>
        public ContactMainPageViewModel(
             IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            MasterPageViewModel masterPage,
            IEventAggregator eventAggregator,
            ICrewService crewService,
            IAppSettings appSettings,
            IPageDialogService pageDialogService,
            ISettingService settingService,
            INotificationService notificationService,
            INotificationManager notificationManager,
            ILanguageService languageService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewService = crewService;
            _appSettings = appSettings;
            _settingService = settingService;
            _notificationService = notificationService;
            _notificationManager = notificationManager;
            _masterPage = masterPage;
            _languageService = languageService;

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!IsDataConnectionEnabled())
                {
                    // IsPopUpDisplayed stays true only while the dialog is open; the catch blocks
                    // below wrap error reporting the same way.
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(Resources.SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                }
            });
        }

        public Language SelectedLanguage
        {
            get
            {
                return _selectedLanguageItem;
            }
            set => SetProperty(ref _selectedLanguageItem, value);
        }

        public List<Language> Language
        {
            get
            {
                return _language;
            }
            set => SetProperty(ref _language, value);
        }


        public bool IsAirportListAvailable
        {
            get 
            {
                return _isAirportListAvailable;
            }
            set => SetProperty(ref _isAirportListAvailable, value);
        }

        public string GatewayAirportName
        {
            get
            {
                return _gatewayAirportName;
            }
            set => SetProperty(ref _gatewayAirportName, value);
        }

        public string InternationalAirportName
        {
            get
            {
                return _internationalAirportName;
            }
            set => SetProperty(ref _internationalAirportName, value);
        }

        public string DomesticAirportName
        {
            get
            {
                return _domesticAirportName;
            }
            set => SetProperty(ref _domesticAirportName, value);
        }
        public GatewayAirport SelectedGatewayAirport
        {
            get
            {
                return _selectedGatewayAirport;
            }
            set => SetProperty(ref _selectedGatewayAirport, value);
        }

        public List<GatewayAirport> GatewayAirports
        {
            get
            {
                return _gatewayAirport;
            }
            set => SetProperty(ref _gatewayAirport, value);
        }

        public CrewPrimaryAddressDetailsResponse PrimaryAddress
        {
            get { return _primaryAddress; }
            set => SetProperty(ref _primaryAddress, value);
        }

        public CrewMemberDetails Seafarer
        {
            get { return _seafarer; }
            set => SetProperty(ref _seafarer, value);
        }

        public bool OfficeModeEnabled
        {
            get
            {
                return _officeModeEnabled;
            }
            set => SetProperty(ref _officeModeEnabled, value);
        }

        public OfficeMode OfficeModeSettings
        {
            get { return _officeModeSettings; }
            set => SetProperty(ref _officeModeSettings, value);
        }

        public string Country
        {
            get { return _country; }
            set => SetProperty(ref _country, value);
        }
        public string State
        {
            get { return _state; }
            set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Read straight from App on each get and never raises a change notification.
        /// </summary>
        public string AppVersion
        {
            get { return App.AppVersion; }
        }

        public bool IsDevelopmentPackage
        {
            get { return App.IsDevelopmentPackage; }
        }

        public bool IsBiometricAvailable
        {
            get { return _isBiometricAvailable; }
            set => SetProperty(ref _isBiometricAvailable, value);
        }
        

        public bool UsesBiometricAuthentication
        {
            get { return _usesBiometricAuthentication; }
            set => SetProperty(ref _usesBiometricAuthentication, value);
        }


        /// <summary>
        /// Created lazily on first get and reused; unlike the commands with a CanExecute below, it
        /// is not disabled while Busy.
        /// </summary>
        public DelegateCommand ChangeEmailCommand
        {
            get => _changeEmailCommand ?? (_changeEmailCommand = new DelegateCommand(async () => await ChangeEmailCommandAction()));
        }
        public DelegateCommand EditContactDetails { get => _editContactDetais ?? (_editContactDetais = new DelegateCommand(async () => await EditContactDetailsAction())); }
        public DelegateCommand AddEditAirportCommand { get => _addEditAirportCommand ?? (_addEditAirportCommand = new DelegateCommand(async () => await AddEditAirport())); }
        /// <summary>
        /// ObservesProperty re-evaluates CanExecute whenever Busy raises a change, so this and the
        /// commands below are disabled during Refresh and during the navigation actions.
        /// </summary>
        public DelegateCommand ChangePasswordCommand { get => _changePasswordCommand ?? (_changePasswordCommand = new DelegateCommand(async () => await ChangePassword(), () => !Busy).ObservesProperty(() => Busy)); }
        public DelegateCommand OfficeModeCommand { get => _toggleCommand ?? (_toggleCommand = new DelegateCommand(async () => await OfficeMode(), () => !Busy).ObservesProperty(() => Busy)); }
        public DelegateCommand UsesBiometricAuthenticationCommand { get => _usesBiometricAuthenticationCommand ?? (_usesBiometricAuthenticationCommand = new DelegateCommand(async () => await OnUsesBiometricAuthenticationChanged(), () => !Busy).ObservesProperty(() => Busy)); }

        public DelegateCommand SaveLanguageCommand { get => _saveLanguageCommand ?? (_saveLanguageCommand = new DelegateCommand(async () => await SaveLanguage(), () => !Busy).ObservesProperty(() => Busy)); }

        /// <summary>
        /// Runs before OnNavigatedTo, so _page is already set when the stack-clearing checks run.
        /// ChangeLang is not awaited, so the labels may update after navigation has carried on.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            List<string> keys = new List<string> { "AccountSettings", "ContactDetails", "Email", "Phone", "Address", "City", "Country", "Postcode" };
            SetSelectedLanguageByKey(keys);
            // LastOrDefault gives the most recently pushed page, or null on an empty stack.
            _page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            ChangeLang();

        }

        /// <summary>
        /// Rewrites every listed key in the application resources, so any label bound to these keys
        /// picks up the new text. Keys are lowercased for the dictionary lookup; for example
        /// "AccountTitle" is looked up as "accounttitle", and if no row matches, the
        /// SeafarerResources value for "AccountTitle" is used instead.
        /// </summary>
        private async void ChangeLang()
        {
            List<string> keys = new List<string> { "ContactDetails", "Email", "Phone", "Address", "City", "Country", "Postcode", "NearestInternationalAirport", "Airports", "GatewayAirport", "InternationalAirport", "DomesticAirport", "Language", "SelectLanguage", "AccountTitle", "OfficeModeTitle", "OfficeModeText", "ChangePasswordTitle", "FAQTitle", "EnableBiometric", "AppVersionWithColon", "LogOut" };
            // The stored dictionary is used only when both properties exist, the key is not "en"
            // and the variation is not "gb"; for example "pt"/"br" takes this branch and "en"/"gb"
            // takes the else branch.
            if (Application.Current.Properties.ContainsKey("languageKey") && Application.Current.Properties.ContainsKey("languageVariation") && Application.Current.Properties["languageKey"] as string != "en" && Application.Current.Properties["languageVariation"] as string != "gb")
            {
                string langId = Application.Current.Properties["languageKey"] as string;
                string variation = Application.Current.Properties["languageVariation"] as string;
                var dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);
                keys.ForEach(key =>
                {
                    // When several rows share a key, the first one wins; a null value falls back
                    // to the built-in resource.
                    string value = (from lang in dataTables.Where(x => x.Key == key.ToLower())
                                    select lang.Value).FirstOrDefault();
                    if (value != null)
                    {
                        Application.Current.Resources[key] = value;
                    }
                    else
                    {
                        Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                    }
                });
            }
            else
            {
                // The built-in resources are used for the English setting or when nothing is
                // stored yet.
                keys.ForEach(key =>
                {
                    Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                });
            }
        }

        /// <summary>
        /// Returns at once while Busy, which also skips base.OnNavigatedTo, so navigating here
        /// during a running Refresh does not start a second load. The language list is rebuilt on
        /// every visit.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            if (Busy) return;
            // Each Id is matched against the stored "languageKey"; LanguageVariation is what gets
            // stored as "languageVariation".
            Language = new List<Language>() { new Language() { Id = "en", DisplayLanguageName = "English", LanguageVariation = "gb" }, new Language() { Id = "pt", DisplayLanguageName = "Portuguese (Brazil)", LanguageVariation = "br" } };
            if (Application.Current.Properties.ContainsKey("languageKey"))
            {
                string langId = Application.Current.Properties["languageKey"] as string;
                SelectedLanguage = Language.Where(x => x.Id == langId).FirstOrDefault();
            }
            // A missing or unknown stored key falls back to the first entry, English, and that
            // choice is persisted so ChangeLang and SaveLanguage later read matching values.
            if (SelectedLanguage == null)
            {
                SelectedLanguage = Language.FirstOrDefault();
                Application.Current.Properties["languageKey"] = SelectedLanguage.Id;
                Application.Current.Properties["languageVariation"] = SelectedLanguage.LanguageVariation;
                await Application.Current.SavePropertiesAsync();
            }
            // Data is reloaded on a fresh navigation, or on a back navigation whose parameters
            // carry UpdateContactDetails set to true; a plain back navigation keeps the loaded
            // data.
            if (parameters.GetNavigationMode() == NavigationMode.New || (parameters.GetNavigationMode() == NavigationMode.Back && parameters != null && parameters.ContainsKey("UpdateContactDetails") && (bool)parameters["UpdateContactDetails"]))
                RefreshFailed = !await Refresh();
            // A captured ChangePhoneVericationPage leads to a call with 4, and a
            // VerificationCodePage to a call with 3; the shared flag lets only the first match
            // ever run.
            if (_page != null && _page.GetType() == typeof(ChangePhoneVericationPage) && !_isStackClearingStarted)
            {
                _isStackClearingStarted = true;
                ClearNavigationStack(4, false);
            }
            if (_page != null && _page.GetType() == typeof(VerificationCodePage) && !_isStackClearingStarted)
            {
                _isStackClearingStarted = true;
                ClearNavigationStack(3, false);
            }
            base.OnNavigatedTo(parameters);
            // Office mode is loaded only once crew details exist, that is, after a successful crew
            // load in this or an earlier Refresh.
            if (Seafarer != null)
            {
                OfficeModeSettings = await _settingService.GetOfficeModeSettingUser();
                // When office mode is already on, _isPageLoad is set before the toggle, so the
                // Toggled event raised by binding the stored value does not open the popup.
                _isPageLoad = OfficeModeSettings != null && OfficeModeSettings.OfficeModeValue;
                // No stored setting is shown as office mode off.
                if (OfficeModeSettings == null)
                    OfficeModeEnabled = false;
                else
                    OfficeModeEnabled = OfficeModeSettings.OfficeModeValue;
            }
        }
        /// <summary>
        /// Marks the next toggle event as coming from binding rather than from the user;
        /// OnNavigatedTo later recomputes the flag from the stored setting.
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _isPageLoad = true;
        }
        /// <summary>
        /// Reads the stored secure login key. If the user has just switched biometrics on and no
        /// key is stored (null or blank value), it asks them to log in again: Yes saves the
        /// preference and hands the answer to DialogAction, while No sets the switch back to false.
        /// In every case the current switch value is then saved, so switching off stores false with
        /// no prompt.
        /// </summary>
        private async Task OnUsesBiometricAuthenticationChanged()
        {
            var SecureKeySetting = await _settingService.GetSecureLoginKey();
            if (UsesBiometricAuthentication && (object.Equals(SecureKeySetting, null) || string.IsNullOrWhiteSpace(SecureKeySetting.SettingValue)))
            {

                bool result = await _dialogService.DisplayAlertAsync("Redirecting to login", "In order to enable biometric authentication you need to login again, Do you want continue?", "Yes", "No");
                if (result) {
                    await _settingService.SaveUseBiometricAuthentication(this.UsesBiometricAuthentication);
                    await this.DialogAction(result);
                }
                else
                {
                    UsesBiometricAuthentication = result;
                }
            }
            await _settingService.SaveUseBiometricAuthentication(this.UsesBiometricAuthentication);

        }
        /// <summary>
        /// Does nothing when no language is selected or its Id is null. The properties are saved
        /// first so that ChangeLang reads the new choice.
        /// </summary>
        private async Task SaveLanguage()
        {
            if (SelectedLanguage?.Id != null)
            {
                Application.Current.Properties["languageKey"] = SelectedLanguage.Id;
                Application.Current.Properties["languageVariation"] = SelectedLanguage.LanguageVariation;
                await Application.Current.SavePropertiesAsync();
                Models.Language language = new Models.Language();
                List<LanguageData> languageDatas = null;
                // For a non-English choice, the language data is downloaded and stored as template
                // rows, plus data rows for the entries whose Data is not null, before ChangeLang
                // reads the dictionary.
                if (SelectedLanguage.Id != "en" && SelectedLanguage.LanguageVariation != "gb")
                {
                    // The downloaded list reaches this method only through the InvokeAsync
                    // callback.
                    await InvokeAsync(() => _languageService.GetLanguageData(GetCurrentCancellationToken(), SelectedLanguage.Id, SelectedLanguage.LanguageVariation, false), data =>
                    {
                        languageDatas = data;
                    });
                    await _settingService.SaveLanguageTemplate(languageDatas.Select(x => language.GetLangDictionaryTemplateTable(x)).ToList());
                    await _settingService.SaveLanguageData(languageDatas.Where(y => y.Data != null).Select(x => language.GetLangDictionaryDataTable(x)).ToList());
                }
                // ChangeLang is not awaited; the menu is rebuilt right after it starts.
                ChangeLang();
                _masterPage.InitializeMenu();
            }
        }
        /// <summary>
        /// Skipped when the session has ended. Busy is set for the navigation, and a failure is
        /// reported through Exception.Error inside the popup flag.
        /// </summary>
        private async Task ChangeEmailCommandAction()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                Busy = true;
                await Navigation.NavigateAsync("UpdateMobileNumberPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// Uses the same session guard, Busy handling and error reporting as
        /// ChangeEmailCommandAction.
        /// </summary>
        private async Task ChangePhoneCommandAction()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                Busy = true;
                await Navigation.NavigateAsync("UpdateMobileNumberPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// Setting Busy disables the Busy-observing commands, including this one, until the
        /// navigation completes, which blocks a double tap.
        /// </summary>
        private async Task ChangePassword()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                Busy = true;
                await Navigation.NavigateAsync("ChangePasswordPage");
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// Passes the loaded address, the crew member, its nearest airport (null when Seafarer is
        /// null) and the country list. Busy is not set here. When the edit page comes back with
        /// UpdateContactDetails true, OnNavigatedTo reloads the data.
        /// </summary>
        private async Task EditContactDetailsAction()
        {
            try
            {
                if (!App.IsSessionOut)
                {
                    var param = new NavigationParameters
                    {
                        { "ContactDetails", PrimaryAddress},
                        {"CrewInfo",this.Seafarer },
                        {"NearestAirport", this.Seafarer?.NearestAirport},
                        { "Countries",_countries}
                    };
                    await Navigation.NavigateAsync("UpdateContactDetailsPage", param);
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
        /// Passes the international airport id and its country id from the last Refresh; both are
        /// empty strings when no international airport was found.
        /// </summary>
        private async Task AddEditAirport()
        {
            try
            {
                if (!App.IsSessionOut)
                {
                    var param = new NavigationParameters
                    {
                        { "InternationalAirportId", _internationalAirportId},
                        { "CountryId", _airportCountryId}
                    };
                    await Navigation.NavigateAsync("AddEditAirportPage", param);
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
        /// A user switching office mode on gets OfficeModePopUp instead of an immediate save.
        /// Switching it off, or a toggle raised while _isPageLoad is set, writes the setting,
        /// updates App.OfficeModeVal and restarts App.stopWatch. Trace: with a stored value of on,
        /// OnNavigatedTo sets the flag, the binding fires this command, the value is saved again
        /// without a popup, and the flag is cleared so the next tap counts as the user's.
        /// </summary>
        private async Task OfficeMode()
        {
            if (App.IsSessionOut)
                return;
            bool IsOfficeMode = OfficeModeEnabled;
            try
            {
                if (IsOfficeMode && !_isPageLoad)
                {
                    _officeModePopup = new OfficeModePopUp();
                    await PopupNavigation.Instance.PushAsync(_officeModePopup, true);
                }
                else
                {
                    App.OfficeModeVal = IsOfficeMode;
                    // SettingId comes from the OfficeModeSettings loaded in OnNavigatedTo.
                    await _settingService.UpdateOfficeModeSetting(new OfficeMode
                    {
                        SettingId = OfficeModeSettings.SettingId,
                        OfficeModeValue = IsOfficeMode
                    });
                    App.stopWatch.Restart();
                }
                // Cleared whichever branch ran, but not when an exception is thrown.
                _isPageLoad = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        private async void GetBiometricAuthenticationDetails()
        {
            
        }
        /// <summary>
        /// Clears Seafarer and PrimaryAddress first, so a failed call leaves them null and the
        /// method returns false rather than showing stale data. Loads crew details, then the
        /// address, then countries, then states only when both a country id and a state id are
        /// present, then airports. Busy and AllowNavigation are restored in finally, even on an
        /// exception.
        /// </summary>
        protected override async Task<bool> Refresh()
        {
            try
            {
                Busy = true;
                AllowNavigation = false;
                this.Seafarer = null;
                PrimaryAddress = null;

                GetBiometricAuthenticationDetails();

                await InvokeAsync(() => _crewService.GetCrewDetails(GetCurrentCancellationToken()), sf =>
                {
                    this.Seafarer = sf;
                });

                await InvokeAsync(() => _crewService.GetPrimaryAddressDetails(GetCurrentCancellationToken()), pa =>
                {
                    PrimaryAddress = pa;
                });

                await InvokeAsync(() => _crewService.GetCountries(GetCurrentCancellationToken()), countries =>
                {
                    _countries = countries;
                });
                // Null when the country list, the address or a matching id is missing.
                Country = _countries?.Where(p => p.Id == PrimaryAddress?.CountryId)?.FirstOrDefault()?.Description;
                if (PrimaryAddress?.CountryId != null && PrimaryAddress?.StateCodeId != null)
                {
                    List<LookupDto> states = null;
                    await InvokeAsync(() => _crewService.GetStates(PrimaryAddress?.CountryId, GetCurrentCancellationToken()), state =>
                    {
                        states = state;
                    });
                    State = states?.Where(p => p.Identifier == PrimaryAddress?.StateCodeId)?.FirstOrDefault()?.Description;
                }

                await InvokeAsync(() => _crewService.GetGatewayAirport(GetCurrentCancellationToken()), airports =>
                {
                    GatewayAirports = airports;
                });
                // Type is compared in lower case, so "Gateway" and "GATEWAY" both match; the first
                // entry of each type wins.
                SelectedGatewayAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "gateway")?.FirstOrDefault();
                IsAirportListAvailable = GatewayAirports != null && GatewayAirports.Any();
                // Shown as "Id - AirportName"; for example, Id "XYZ" and name "Example" give "XYZ
                // - Example".
                GatewayAirportName = SelectedGatewayAirport != null ? SelectedGatewayAirport?.Airport.Id + " - " + SelectedGatewayAirport?.Airport.AirportName : null;
                GatewayAirport internationalAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "international")?.FirstOrDefault();
                _airportCountryId = internationalAirport != null ? internationalAirport.Airport.CountryId : "";
                // A missing international airport shows a prompt to add one, while missing gateway
                // and domestic airports leave their names null.
                InternationalAirportName = internationalAirport != null ? internationalAirport.Airport.Id + " - " + internationalAirport.Airport.AirportName : "Please add international airport";
                _internationalAirportId = internationalAirport != null ? internationalAirport.Airport.Id : "";
                GatewayAirport domesticAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "domestic")?.FirstOrDefault();
                DomesticAirportName = domesticAirport != null ? domesticAirport.Airport.Id + " - " + domesticAirport.Airport.AirportName : null;
                // True only when both the crew details and the address loaded; the country, state
                // and airport results do not affect it.
                return !object.Equals(Seafarer, null) && !object.Equals(PrimaryAddress, null);
            }
            catch (Exception ex)
            {
                // Returning false makes OnNavigatedTo set RefreshFailed to true.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                Busy = false;
                AllowNavigation = true;
            }
        }
        
    }
}
