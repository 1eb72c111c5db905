/*
 * Backs the account settings screen. It loads the crew member's details, primary address, country
 * and state names, airports, and biometric and office mode settings, and lets the user switch the
 * interface language, office mode and biometric login, open edit pages, or delete the account.
 * Navigation drives the loading: OnNavigatingTo records the top page of the navigation stack and
 * applies translated strings, then OnNavigatedTo syncs the stored language key, starts the
 * language list download, and calls Refresh on a new navigation or on return from a contact
 * update. ChangeLang, GetAvailableLanguage and SaveLanguage all read and write language state in
 * Application.Current.Properties under languageKey, languageVariation and languageToken. Most
 * commands are disabled while Busy, and Refresh keeps Busy set and AllowNavigation cleared until
 * its calls finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using NavigationMode = Prism.Navigation.NavigationMode;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Views;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.CustomControls;
using Rg.Plugins.Popup.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Each service result reaches this class through an InvokeAsync callback that assigns a local
    /// or a property. Code after each await reads that value, so if a callback does not run, the
    /// value set before the call stays in place.
    /// </summary>
    public class AccountSettingsPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Set in OnNavigatingTo from the last page on the navigation stack. OnNavigatedTo compares
        /// its type with the verification pages to decide whether to trim the stack.
        /// </summary>
        private Page _page;
        private CrewPrimaryAddressDetailsResponse _primaryAddress;
        private MasterPageViewModel _masterPage;
        /// <summary>
        /// Guards the stack trimming in OnNavigatedTo so ClearNavigationStack runs at most once for
        /// this view model instance.
        /// </summary>
        private bool _isStackClearingStarted = false;
        private CrewMemberDetails _seafarer;
        private readonly ICrewService _crewService;
        private DelegateCommand _editContactDetais, _addEditAirportCommand, _changePasswordCommand, _saveLanguageCommand,
                                _deleteAccountCommand, _toggleCommand;
        private readonly IPageDialogService _dialogService;
        private readonly IAppSettings _appSettings;
        private readonly ISecurityService _securityService;
        private bool _officeModeEnabled;
        private readonly ISettingService _settingService;
        private OfficeMode _officeModeSettings;
        private DelegateCommand _changeEmailCommand;
        private OfficeModePopUp _officeModePopup;
        /// <summary>
        /// True right after OnNavigatedFrom and after loading an already-on office mode setting.
        /// OfficeMode then treats the next toggle as one raised by binding, not by the user, and
        /// clears the flag.
        /// </summary>
        private bool _isPageLoad;
        /// <summary>
        /// Country list filled by Refresh. It resolves the Country name and is passed to
        /// UpdateContactDetailsPage so that page can reuse it.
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
        private Language _selectedLanguageItem = null;
        private List<Language> _language;
        private string _gatewayAirportName;
        private bool _isAirportListAvailable;
        private string _internationalAirportName;
        /// <summary>
        /// Id and country of the international airport found by Refresh, or empty strings when
        /// there is none. AddEditAirport passes both to AddEditAirportPage.
        /// </summary>
        private string _internationalAirportId;
        private string _domesticAirportName;
        private string _airportCountryId;
        private bool _isBiometricAvailable;
        private bool _usesBiometricAuthentication;
        private DelegateCommand _usesBiometricAuthenticationCommand;

        public AccountSettingsPageViewModel(IExceptionService exService, ISecurityService securityService,
                                            INavigationService navigationService, ILanguageService languageService, MasterPageViewModel masterPage,
                                            IEventAggregator eventAggregator, ICrewService crewService, IAppSettings appSettings,
                                            IPageDialogService pageDialogService, ISettingService settingService,
                                            INotificationService notificationService, IBiometric biometric, IChatService chatService, INotificationManager notificationManager) : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            this._crewService = crewService;
            _appSettings = appSettings;
            _securityService = securityService;
            _settingService = settingService;
            _notificationService = notificationService;
            _biometric = biometric;
            _chatService = chatService;
            _notificationManager = notificationManager;
            _languageService = languageService;
            this._masterPage = masterPage;
            //check internet connection
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The check is queued on the main thread because it may show a dialog.
                // IsPopUpDisplayed is true only while the alert is open. GetAvailableLanguage
                // repeats the same check during OnNavigatedTo, so an offline user can see this
                // alert twice when the page opens.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                }
            });
        }

        /// <summary>
        /// The language chosen in the picker and read by SaveLanguage. OnNavigatedTo and
        /// GetAvailableLanguage set it from the stored languageKey while it is null.
        /// </summary>
        public Language SelectedLanguage
        {
            get
            {
                return _selectedLanguageItem;
            }
            set
            {
                SetProperty(ref _selectedLanguageItem, value);
            }
        }

        /// <summary>
        /// Options for the language picker. OnNavigatedTo resets this to a single English entry on
        /// every visit, and GetAvailableLanguage replaces it only when the server returns at least
        /// one language.
        /// </summary>
        public List<Language> Language
        {
            get
            {
                return _language;
            }
            set
            {
                SetProperty(ref _language, value);
            }
        }
        /// <summary>
        /// True when Refresh received a non-empty airport list, whatever the types of the entries.
        /// </summary>
        public bool IsAirportListAvailable
        {
            get
            {
                return _isAirportListAvailable;
            }
            set { SetProperty(ref _isAirportListAvailable, value); }
        }
        /// <summary>
        /// Display text "Id - AirportName" for the gateway airport, or null when the list has none.
        /// </summary>
        public string GatewayAirportName
        {
            get
            {
                return _gatewayAirportName;
            }
            set { SetProperty(ref _gatewayAirportName, value); }
        }
        /// <summary>
        /// Shows "Id - AirportName" for the international airport, or the prompt "Please add
        /// international airport" when the list has none.
        /// </summary>
        public string InternationalAirportName
        {
            get
            {
                return _internationalAirportName;
            }
            set { SetProperty(ref _internationalAirportName, value); }
        }
        public string DomesticAirportName
        {
            get
            {
                return _domesticAirportName;
            }
            set { SetProperty(ref _domesticAirportName, value); }
        }
        public GatewayAirport SelectedGatewayAirport
        {
            get
            {
                return _selectedGatewayAirport;
            }
            set
            {
                SetProperty(ref _selectedGatewayAirport, value);
            }
        }
        /// <summary>
        /// The raw airport list from Refresh. The gateway, international and domestic entries are
        /// picked out of it by Type, compared in lower case.
        /// </summary>
        public List<GatewayAirport> GatewayAirports
        {
            get
            {
                return _gatewayAirport;
            }
            set { SetProperty(ref _gatewayAirport, value); }
        }
        /// <summary>
        /// Cleared at the start of Refresh and set from the service. Together with Seafarer, it
        /// decides whether Refresh reports success.
        /// </summary>
        public CrewPrimaryAddressDetailsResponse PrimaryAddress
        {
            get { return _primaryAddress; }
            set { SetProperty(ref _primaryAddress, value); }
        }
        public CrewMemberDetails Seafarer
        {
            get { return _seafarer; }
            set { SetProperty(ref _seafarer, value); }
        }

        /// <summary>
        /// Bound to the office mode switch. OnNavigatedTo sets it from the stored setting, and
        /// OfficeMode reads it when the switch changes.
        /// </summary>
        public bool OfficeModeEnabled
        {
            get { return _officeModeEnabled; }
            set { SetProperty(ref _officeModeEnabled, value); }
        }

        public OfficeMode OfficeModeSettings
        {
            get { return _officeModeSettings; }
            set { SetProperty(ref _officeModeSettings, value); }
        }

        /// <summary>
        /// Description of the country whose Id equals PrimaryAddress.CountryId, resolved in
        /// Refresh. It is null when either side is missing.
        /// </summary>
        public String Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }

        /// <summary>
        /// Description of the state matched by StateCodeId. Refresh sets it only when the address
        /// has both a country and a state code, so otherwise it keeps its previous value.
        /// </summary>
        public String State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }
        /// <summary>
        /// Read straight from App on every get, so no change notification is raised for these two
        /// values.
        /// </summary>
        public String AppVersion => App.AppVersion;
        public Boolean IsDevelopmentPackage => App.IsDevelopmentPackage;

        public bool IsBiometricAvailable
        {
            get { return _isBiometricAvailable; }
            set { SetProperty(ref _isBiometricAvailable, value); }
        }
        /// <summary>
        /// Bound to the biometric switch. GetBiometricAuthenticationDetails loads it from settings,
        /// and OnUsesBiometricAuthenticationChanged may reset it to false.
        /// </summary>
        public bool UsesBiometricAuthentication
        {
            get { return _usesBiometricAuthentication; }
            set { SetProperty(ref _usesBiometricAuthentication, value); }
        }
        /// <summary>
        /// Created on first access and reused afterwards. This command has no can-execute check, so
        /// it stays enabled while Busy.
        /// </summary>
        public DelegateCommand ChangeEmailCommand
        {
            get
            {
                return _changeEmailCommand
                      ?? (_changeEmailCommand = new DelegateCommand(async () => await ChangeEmailCommandAction()));
            }
        }

        /// <summary>
        /// Like ChangeEmailCommand, this has no can-execute check tied to Busy.
        /// </summary>
        public DelegateCommand EditContactDetails
        {
            get => _editContactDetais
                      ?? (_editContactDetais = new DelegateCommand(async () => await EditContactDetailsAction()));
        }

        public DelegateCommand AddEditAirportCommand
        {
            get
            {
                return _addEditAirportCommand
                      ?? (_addEditAirportCommand = new DelegateCommand(async () => await AddEditAirport()));
            }
        }
        /// <summary>
        /// Disabled while Busy. ObservesProperty re-evaluates CanExecute whenever Busy changes, so
        /// the button re-enables after Refresh or navigation finishes.
        /// </summary>
        public DelegateCommand ChangePasswordCommand
        {
            get
            {
                return _changePasswordCommand
                      ?? (_changePasswordCommand = new DelegateCommand(
                          async () => await ChangePassword(),
                          () => !Busy).ObservesProperty(() => Busy));
            }
        }

        /// <summary>
        /// Bound to the office mode switch. Like ChangePasswordCommand, it is disabled while Busy.
        /// </summary>
        public DelegateCommand OfficeModeCommand
        {
            get
            {
                return _toggleCommand
                      ?? (_toggleCommand = new DelegateCommand(
                          async () => await OfficeMode(),
                          () => !Busy).ObservesProperty(() => Busy));
            }
        }
        public DelegateCommand UsesBiometricAuthenticationCommand
        {
            get
            {
                return _usesBiometricAuthenticationCommand ??
                    (_usesBiometricAuthenticationCommand = new DelegateCommand(async () => await OnUsesBiometricAuthenticationChanged(), () => !Busy))
                    .ObservesProperty(() => Busy);
            }
        }

        public DelegateCommand SaveLanguageCommand
        {
            get
            {
                return _saveLanguageCommand
                      ?? (_saveLanguageCommand = new DelegateCommand(
                          async () => await SaveLanguage(),
                          () => !Busy).ObservesProperty(() => Busy));
            }
        }
        public DelegateCommand DeleteAccountCommand
        {
            get
            {
                return _deleteAccountCommand
                      ?? (_deleteAccountCommand = new DelegateCommand(
                          async () => await DeleteAccount(),
                          () => !Busy).ObservesProperty(() => Busy));
            }
        }


        /// <summary>
        /// Runs before OnNavigatedTo, so the page captured here is the one OnNavigatedTo checks.
        /// ChangeLang is not awaited, so translations may land after navigation continues.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            _page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            ChangeLang();
        }

        /// <summary>
        /// Loads translated text for a fixed set of resource keys into
        /// Application.Current.Resources, where the page's bindings pick it up. A stored language
        /// is used only when both languageKey and languageVariation exist, the key is not "en" and
        /// the variation is not "gb". For example, "fr" with variation "gb" fails the second test
        /// and falls back to the built-in resources.
        /// </summary>
        async void ChangeLang()
        {
            var keys = new List<string> { "ContactDetails", "Email", "Phone", "Address", "City", "Country", "Postcode",
                "NearestInternationalAirport", "Airports", "GatewayAirport", "InternationalAirport", "DomesticAirport", "Language", "SelectLanguage",
                "AccountTitle", "OfficeModeTitle", "OfficeModeText", "ChangePasswordTitle", "FAQTitle", "EnableBiometric", "AppVersionWithColon", "LogOut", "AccountSettings", "DeleteAccount" };

            if (Application.Current.Properties.ContainsKey("languageKey") && Application.Current.Properties.ContainsKey("languageVariation") && Application.Current.Properties["languageKey"] as string != "en" && Application.Current.Properties["languageVariation"] as string != "gb")
            {
                string langId = Application.Current.Properties["languageKey"] as string;
                string variation = Application.Current.Properties["languageVariation"] as string;
                // Dictionary entries are keyed in lower case, so each key is lowered for the query
                // and again for the match. For example, "NearestInternationalAirport" is looked up
                // as "nearestinternationalairport".
                var dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);
                keys.ForEach(key =>
                {
                    var translation = dataTables.Where(x => x.Key == key.ToLower()).Select(lang => lang.Value).FirstOrDefault();
                    // A key missing from the downloaded dictionary falls back to the built-in
                    // resource string, so every key in the list always gets a value.
                    if (translation != null)
                    {
                        Application.Current.Resources[key] = translation;
                    }
                    else
                    {
                        Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);

                    }
                });
            }
            else
            {
                keys.ForEach(key =>
                {
                    Application.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                });
            }
        }
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // Returns while a Refresh or another command is running, so a second navigation event
            // does not start overlapping loads.
            if (Busy)
                return;

            // langItem starts as an empty instance, not null. If the callback does not run, the
            // block below still copies that instance's values into the stored properties.
            LanguageKey langItem = new LanguageKey();
            await InvokeAsync<LanguageKey>(() => _settingService.GetLanguageKey(),
                                                     data =>
                                                     {
                                                         langItem = data;
                                                     },
                                                    leaveBusyFlagAlone: true);
            if (langItem != null)
            {
                Application.Current.Properties["languageKey"] = langItem.LangaugeId;
                Application.Current.Properties["languageVariation"] = langItem.VariationId;
                if (!string.IsNullOrWhiteSpace(langItem.Token))
                {
                    // A blank token does not overwrite a stored languageToken, so SaveLanguage can
                    // still compare against the last good token.
                    Application.Current.Properties["languageToken"] = langItem.Token;

                }
                await Application.Current.SavePropertiesAsync();
            }

            // The English entry is a placeholder until GetAvailableLanguage, which is not awaited,
            // replaces the list with the server's languages.
            Language = new List<Language> { new Language() { Id = "en", DisplayLanguageName = "English", LanguageVariation = null } };
            GetAvailableLanguage();

            // Reloads on a new navigation, or on a back navigation that carries
            // UpdateContactDetails set to true. A plain return from another page keeps the data
            // already shown.
            if (parameters.GetNavigationMode() == NavigationMode.New || ((parameters.GetNavigationMode() == NavigationMode.Back) && parameters != null && parameters.ContainsKey("UpdateContactDetails") && (bool)parameters["UpdateContactDetails"]))
                RefreshFailed = !await Refresh();

            if (_page != null)
            {
                // Coming from the phone verification flow, four entries are cleared. Coming from
                // VerificationCodePage, three are cleared. Only the first matching visit does
                // this.
                if (_page.GetType() == typeof(ChangePhoneVericationPage) && !_isStackClearingStarted)
                {
                    _isStackClearingStarted = true;
                    ClearNavigationStack(4, false);
                }

                if (_page.GetType() == typeof(VerificationCodePage) && !_isStackClearingStarted)
                {
                    _isStackClearingStarted = true;
                    ClearNavigationStack(3, false);
                }
            }
            base.OnNavigatedTo(parameters);
            if (this.Seafarer != null)
            {
                // Loaded only when Refresh produced a Seafarer, so a failed load leaves
                // OfficeModeEnabled unchanged.
                OfficeModeSettings = await _settingService.GetOfficeModeSettingUser();
                // When office mode is already on, _isPageLoad is set before the toggle, so the
                // Toggled event raised by binding the stored value does not open the popup.
                _isPageLoad = OfficeModeSettings != null && OfficeModeSettings.OfficeModeValue;
                if (OfficeModeSettings == null)
                    OfficeModeEnabled = false;
                else
                    OfficeModeEnabled = OfficeModeSettings.OfficeModeValue;
            }
            // With no stored language this defaults to "en". If the id is not in Language yet,
            // SelectedLanguage stays null and the stored id and variation are kept.
            if(SelectedLanguage == null)
            {
                string langId =  null ;
                string variation =  null;
                if(Application.Current.Properties.ContainsKey("languageKey"))
                {
                     langId  = Application.Current.Properties["languageKey"] as string;
                     variation = Application.Current.Properties["languageVariation"] as string;
                    SelectedLanguage = Language.Where(x => x.Id == langId).FirstOrDefault();
                }
                langId = langId != null ? langId : "en";
                variation = variation != null ? variation : null;
                // This can match only entries already in Language. While the English placeholder
                // list is in place, only "en" matches, so a stored "de" leaves SelectedLanguage
                // null here until GetAvailableLanguage finishes.
                SelectedLanguage = Language?.Where(x => langId != null && x.Id == langId).FirstOrDefault();
                // Writes back the matched entry's variation, which may differ from the stored one.
                // With the English default, the variation becomes null.
                if (SelectedLanguage != null)
                {
                    Application.Current.Properties["languageKey"] = SelectedLanguage.Id;
                    Application.Current.Properties["languageVariation"] = SelectedLanguage.LanguageVariation;
                    await Application.Current.SavePropertiesAsync();
                }
            }
            
          
        }

        /// <summary>
        /// Fetches the selectable languages for the stored language, or for "en" when none is
        /// stored. It fills Language and, if nothing is selected yet, selects the stored id. Any
        /// exception is swallowed, so a failure leaves the English placeholder list in place.
        /// </summary>
        async void GetAvailableLanguage()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                string langId = null;
                string variation = null;
                if(Application.Current.Properties.ContainsKey("languageKey"))
                {
                    langId = Application.Current.Properties["languageKey"] as string;
                    variation = Application.Current.Properties["languageVariation"] as string;
                    // This match runs against the list as it is before the download, usually the
                    // English placeholder.
                    SelectedLanguage = Language.Where(x => x.Id == langId).FirstOrDefault();
                }
                 langId =  langId != null ? langId : "en";
                 variation = variation != null ? variation :  null;
                List<LanguageData> languages = new List<LanguageData>();
                await InvokeAsync<List<LanguageData>>(() => _languageService.GetLanguageList(GetCurrentCancellationToken(),langId, variation, true),
                                                         data =>
                                                         {
                                                             languages = data;
                                                         },
                                                        leaveBusyFlagAlone: true);

                Language language = new Language();
                // An empty or missing result keeps the current list rather than clearing the
                // picker.
                if (languages?.Count > 0)
                {                  
                    Language = language.ToLanguageList(languages);


                }
                // After the list is replaced, this picks the stored language when it is now
                // available. For example, a stored "de" that the placeholder could not match is
                // selected here.
                if (SelectedLanguage == null && !string.IsNullOrWhiteSpace(langId))
                {
                    SelectedLanguage = Language.Where(x => x.Id == langId).FirstOrDefault();
                }
             
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Asks for confirmation, calls the account deletion service with app and device details,
        /// removes the locally stored settings named "emailName", and then calls
        /// DialogAction(true). OnUsesBiometricAuthenticationChanged also calls DialogAction after
        /// the user agrees to log in again.
        /// </summary>
        private async Task DeleteAccount()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }


                // The return value is true only when the user taps "Yes"; "No" or dismissal ends
                // the method with nothing deleted.
                var Res = await _dialogService.DisplayAlertAsync("Warning", "Are you sure you want to delete your account ?" + Environment.NewLine +
                    " Note: Your Account and all the data created by you will be deleted permanently we won't be able to recover them", "Yes", "No");

                if (!Res)
                {
                    return;
                }
                string isAccountDeleted = null;

                await InvokeAsync<string>(
                    () => _securityService.DeleteAccount(GetCurrentCancellationToken(), AppName, AppVersionString, GetDeviceInfo(), GetIP(), GetDeviceOS()),
                    data =>
                    {
                        isAccountDeleted = data;
                    },
                    leaveBusyFlagAlone: true);

                var emailList = await _settingService.GetAll();
                if (emailList != null && emailList.Count > 0)
                {
                    // ToList copies the matches first, so deleting a setting does not change the
                    // sequence being looped over.
                    foreach (var setting in emailList.Where(t => t.SettingName == "emailName").ToList())
                    {
                        await _settingService.DeleteSetting(setting);
                    }

                }
                await DialogAction(true);


            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                // Errors from the service or from settings are passed to the shared exception
                // handler, with IsPopUpDisplayed set around the call.
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

        }
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Marks the next office mode toggle after returning to this page as binding-driven.
            // OnNavigatedTo overwrites this only when Seafarer is loaded.
            _isPageLoad = true;
        }

        /// <summary>
        /// Runs when the biometric switch changes. Turning it on needs a stored secure login key.
        /// Without one, the user is asked to log in again: "Yes" saves the choice and calls
        /// DialogAction, "No" turns the switch back off. The final save runs on every path, so the
        /// switch value is always persisted. For example, on with no key and "No" saves false.
        /// </summary>
        private async Task OnUsesBiometricAuthenticationChanged()
        {
            var SecureKeySetting = await _settingService.GetSecureLoginKey();
            // The key counts as missing when the setting is null or its value is blank. Turning
            // the switch off never asks.
            if (UsesBiometricAuthentication && (Equals(SecureKeySetting, null) || string.IsNullOrWhiteSpace(SecureKeySetting.SettingValue)))
            {
                var result = await _dialogService.DisplayAlertAsync("Redirecting to login", "In order to enable biometric authentication you need to login again, Do you want continue?", "Yes", "No");
                if (result)
                {
                    await _settingService.SaveUseBiometricAuthentication(UsesBiometricAuthentication);
                    await DialogAction(result);
                }
                else
                {
                    UsesBiometricAuthentication = result;
                }
            }

            await _settingService.SaveUseBiometricAuthentication(UsesBiometricAuthentication);
        }
        /// <summary>
        /// Persists the selected language, and for any language other than "en"/"gb" fetches its
        /// token. An unchanged token reuses the stored dictionary. A new token is saved and the
        /// language data is downloaded and stored. ChangeLang and the master menu are then
        /// refreshed so the new text appears.
        /// </summary>
        private async Task SaveLanguage()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }

            if (Application.Current.Properties.ContainsKey("languageKey"))
            {
                string selectedLangId = Application.Current.Properties["languageKey"] as string;
                // When the selection differs from the stored key, the properties are updated and
                // the picker list is reloaded for the new language. That reload is not awaited.
                if (SelectedLanguage != null && !string.IsNullOrWhiteSpace(selectedLangId) && selectedLangId != SelectedLanguage.Id)
                {
                    Application.Current.Properties["languageKey"] = SelectedLanguage?.Id;
                    Application.Current.Properties["languageVariation"] = SelectedLanguage?.LanguageVariation;
                    await Application.Current.SavePropertiesAsync();
                    GetAvailableLanguage();

                }
            }

            if (SelectedLanguage?.Id != null)
            {
                Application.Current.Properties["languageKey"] = SelectedLanguage.Id;
                Application.Current.Properties["languageVariation"] = SelectedLanguage.LanguageVariation;
                await Application.Current.SavePropertiesAsync();
                LanguageKey languageKey = new LanguageKey();
                // The language key is saved with Id 1 every time, so each save writes the same
                // record.
                languageKey.Id=1;
                languageKey.LangaugeId = SelectedLanguage.Id;
                languageKey.VariationId = SelectedLanguage.LanguageVariation;
                Language language = new Language();
                List<LanguageData> languageDatas = null;

                // Uses the same "en"/"gb" test as ChangeLang. For example, "en" with variation
                // "us" also skips the download and saves only the key.
                if (SelectedLanguage.Id != "en" && SelectedLanguage.LanguageVariation != "gb")
                {

                    Token newtoken = null;
                    await InvokeAsync<Token>(() => _languageService.GetLanguageToken(GetCurrentCancellationToken(), SelectedLanguage.Id, SelectedLanguage.LanguageVariation),
                                                            data =>
                                                            {
                                                                newtoken = data;
                                                            },
                                                           leaveBusyFlagAlone: true);
                    if (Application.Current.Properties.ContainsKey("languageToken"))
                    {
                        string oldToken = Application.Current.Properties["languageToken"] as string;
                        // A token equal to the stored one means the dictionary saved earlier is
                        // current. The key is saved with the old token, and the method returns
                        // before any download.
                        if (newtoken != null && newtoken.LanguageToken == oldToken)
                        {
                            languageKey.Token = oldToken;
                            await _settingService.SaveLanguageKey(languageKey);
                            ChangeLang();
                            _masterPage.InitializeMenu();
                            return;
                        }
                    }
                    // A new or changed token is stored with the language key, and the dictionary
                    // is downloaded again.
                    if (newtoken != null)
                    {
                        Application.Current.Properties["languageToken"] = newtoken.LanguageToken;
                        await Application.Current.SavePropertiesAsync();
                        languageKey.Token = newtoken.LanguageToken;
                        await _settingService.SaveLanguageKey(languageKey);
                    }

                    await InvokeAsync<List<LanguageData>>(() => _languageService.GetLanguageData(GetCurrentCancellationToken(), SelectedLanguage.Id, SelectedLanguage.LanguageVariation, false),
                                                            data =>
                                                            {
                                                                languageDatas = data;
                                                            },
                                                           leaveBusyFlagAlone: true);


                    // Templates are saved for every entry, but data rows only for entries with
                    // non-null Data. ChangeLang runs after both saves because it reads the
                    // dictionary back from the setting service.
                    await _settingService.SaveLanguageTemplate(languageDatas.Select(x => language.GetLangDictionaryTemplateTable(x)).ToList());
                    await _settingService.SaveLanguageData(languageDatas.Where(y => y.Data != null).Select(x => language.GetLangDictionaryDataTable(x)).ToList());
                }
                else
                {
                    // English or the "gb" variation uses the built-in resources, so only the key
                    // is saved and no token or data is fetched.
                    await _settingService.SaveLanguageKey(languageKey);
                }
                ChangeLang();
                // Rebuilds the master menu so its labels use the resources ChangeLang has just
                // set.
                _masterPage.InitializeMenu();
            }
        }
        #region Actions
        private async Task ChangeEmailCommandAction()
        {
            try
            {
                // Returns before Busy is set when the session has ended, so Busy is not left on.
                if (App.IsSessionOut)
                    return;
                Busy = true;
                // Sets Busy before navigating and clears it after the catch, so Busy is cleared
                // whether navigation succeeds or throws.
                await Navigation.NavigateAsync(nameof(UpdateMobileNumberPage));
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
        /// Same flow as ChangeEmailCommandAction, going to the same UpdateMobileNumberPage.
        /// </summary>
        private async Task ChangePhoneCommandAction()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                Busy = true;
                await Navigation.NavigateAsync(nameof(UpdateMobileNumberPage));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        private async Task ChangePassword()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                Busy = true;
                await Navigation.NavigateAsync(nameof(ChangePasswordPage));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        private async Task EditContactDetailsAction()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                // Passes the data loaded by Refresh so the edit page needs no reload. The nearest
                // airport is null when Seafarer is not loaded.
                var param = new NavigationParameters
                {
                    { "ContactDetails", PrimaryAddress },
                    { "CrewInfo", this.Seafarer },
                    { "NearestAirport", this.Seafarer?.NearestAirport },
                    { "Countries", _countries }
                };
                await Navigation.NavigateAsync(nameof(UpdateContactDetailsPage), param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

        }
        /// <summary>
        /// The ids come from the last Refresh. With no international airport, both are empty
        /// strings.
        /// </summary>
        private async Task AddEditAirport()
        {
            try
            {
                if (App.IsSessionOut)
                    return;
                var param = new NavigationParameters
                {
                    { "InternationalAirportId", _internationalAirportId },
                    { "CountryId", _airportCountryId },

                };
                await Navigation.NavigateAsync(nameof(AddEditAirportPage), param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

        }
        /// <summary>
        /// Switching on while the page is not loading opens the office mode popup. Switching off,
        /// or the first toggle after load, writes the value and restarts App.stopWatch.
        /// </summary>
        private async Task OfficeMode()
        {
            if (App.IsSessionOut)
                return;
            // Captures the switch value once, so the branch and the saved value agree even if the
            // binding changes during the awaits.
            bool IsOfficeMode = OfficeModeEnabled;
            try
            {

                if (IsOfficeMode && !_isPageLoad)
                {
                    _officeModePopup = new OfficeModePopUp();
                    // On this path the setting is not written here and App.OfficeModeVal is left
                    // unchanged. The popup is pushed and the method ends.
                    await PopupNavigation.Instance.PushAsync(_officeModePopup);

                }
                else
                {
                    App.OfficeModeVal = IsOfficeMode;
                    await _settingService.UpdateOfficeModeSetting(new OfficeMode()
                    {
                        SettingId = OfficeModeSettings.SettingId,
                        OfficeModeValue = IsOfficeMode
                    });
                    App.stopWatch.Restart();
                }
                // Cleared after each handled toggle, so only the first toggle after a load or
                // return is treated as binding-driven.
                _isPageLoad = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

        }

        /// <summary>
        /// Called from Refresh without being awaited. It sets whether the device supports
        /// biometrics and whether the stored setting enables them.
        /// </summary>
        private async void GetBiometricAuthenticationDetails()
        {
            IsBiometricAvailable = _biometric.IsAvailable();
            var UsesBiometricLoginSetting = await _settingService.UsesBiometricAuthentication();
            // Enabled only when the setting exists, is not blank, and converts to true. For
            // example, "True" gives true and "False" gives false.
            bool IsBiometricAuthenticationEnable = !Equals(UsesBiometricLoginSetting, null) && !string.IsNullOrWhiteSpace(UsesBiometricLoginSetting.SettingValue) && Convert.ToBoolean(UsesBiometricLoginSetting.SettingValue);
            UsesBiometricAuthentication = IsBiometricAuthenticationEnable;
        }
        #endregion Actions
        #region Data
        /// <summary>
        /// Reloads everything the page shows, one call after another, and returns true only when
        /// both the crew details and the primary address were received. OnNavigatedTo stores the
        /// negated result in RefreshFailed. Busy and AllowNavigation are restored in finally on
        /// every path, including errors.
        /// </summary>
        protected override async Task<bool> Refresh()
        {
            try
            {
                Busy = true;
                AllowNavigation = false;
                // Cleared first, so the success check at the end reflects only this run and not
                // data from an earlier visit.
                this.Seafarer = null;
                PrimaryAddress = null;
                GetBiometricAuthenticationDetails();

                await InvokeAsync<CrewMemberDetails>(() => _crewService.GetCrewDetails(GetCurrentCancellationToken()),
                                            sf =>
                                            {
                                                this.Seafarer = sf;
                                            },
                                           leaveBusyFlagAlone: true);



                await InvokeAsync<CrewPrimaryAddressDetailsResponse>(() => _crewService.GetPrimaryAddressDetails(GetCurrentCancellationToken()),
                                       pa =>
                                       {
                                           PrimaryAddress = pa;
                                       },
                                      leaveBusyFlagAlone: true);


                await InvokeAsync<List<CountriesResponse>>(() => _crewService.GetCountries(GetCurrentCancellationToken()),
                    countries =>
                    {
                        _countries = countries;
                    },
                   leaveBusyFlagAlone: true);

                // Matches by Id against the address's CountryId. For example, CountryId "GB" with
                // no matching entry, or a null address, gives a null Country.
                Country = _countries?.Where(p => p.Id == PrimaryAddress?.CountryId)?.FirstOrDefault()?.Description;

                // States are fetched only for an address that has both a country and a state code.
                // Otherwise State keeps its previous value.
                if (PrimaryAddress?.CountryId != null && PrimaryAddress?.StateCodeId != null)
                {
                    List<LookupDto> states = null;
                    await InvokeAsync<List<LookupDto>>(() => _crewService.GetStates(PrimaryAddress?.CountryId, GetCurrentCancellationToken()),
                                state =>
                                {
                                    states = state;
                                },
                               leaveBusyFlagAlone: true);


                    State = states?.Where(p => p.Identifier == PrimaryAddress?.StateCodeId)?.FirstOrDefault()?.Description;
                }

                await InvokeAsync<List<GatewayAirport>>(() => _crewService.GetGatewayAirport(GetCurrentCancellationToken()),
                                                    airports =>
                                                    {
                                                        GatewayAirports = airports;
                                                    },
                                                   leaveBusyFlagAlone: true);

                // Type is compared in lower case, so "Gateway" and "GATEWAY" both match. Only the
                // first entry of each type is used.
                SelectedGatewayAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "gateway").FirstOrDefault();
                IsAirportListAvailable = GatewayAirports != null && GatewayAirports.Any();
                // For an airport with Id "ABC" and name "Sample", this produces "ABC - Sample".
                GatewayAirportName = SelectedGatewayAirport != null ? SelectedGatewayAirport?.Airport.Id + " - " + SelectedGatewayAirport?.Airport.AirportName : null;

                var internationalAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "international").FirstOrDefault();
                // The empty strings here are what AddEditAirport passes on when no international
                // airport exists.
                _airportCountryId = internationalAirport != null ? internationalAirport.Airport.CountryId : "";
                InternationalAirportName = internationalAirport != null ? internationalAirport.Airport.Id + " - " + internationalAirport.Airport.AirportName : "Please add international airport";
                _internationalAirportId = internationalAirport != null ? internationalAirport.Airport.Id :"" ;

                var domesticAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "domestic").FirstOrDefault();
                DomesticAirportName = domesticAirport != null ? domesticAirport.Airport.Id + " - " + domesticAirport.Airport.AirportName : null;

                // Uses only Seafarer and PrimaryAddress. Countries, states and airports can be
                // missing while the refresh still counts as successful.
                return !Equals(this.Seafarer, null) && !Equals(PrimaryAddress, null);
            }
            catch (Exception ex)
            {
                // Any exception is reported through the shared handler and the refresh counts as
                // failed. The finally block still restores Busy and AllowNavigation.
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

        #endregion Data
    }
}
