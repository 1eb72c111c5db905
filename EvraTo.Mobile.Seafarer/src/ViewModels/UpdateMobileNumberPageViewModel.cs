/*
 * Backs a page where a seafarer changes their mobile number: it loads the country list, lets the
 * user pick a country, enter a new number and a password, checks them, and asks the crew service
 * to send a verification code. OnNavigatedTo loads the stored password and the countries, and it
 * pre-selects a country when a "CrewCountry" parameter is passed. The password comparison in
 * SendCodeForUpdatePhoneAction depends on that stored password having been loaded first. Choosing
 * a country updates the shown telephone prefix and the placeholder colour and opacity. On success
 * the user goes to the verification page with the country's ISOA3 code and the new number.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services;
    using EvraTo.Mobile.Seafarer.Data;
    using EvraTo.Mobile.Seafarer.Models;
    using EvraTo.Mobile.Seafarer.Resources;
    using EvraTo.Mobile.Seafarer.Services;
    using EvraTo.Mobile.Seafarer.Services.Services;
    using EvraTo.Mobile.Seafarer.Utility;
    using Xamarin.Forms;
    /// <summary>
    /// The Class is used as UpdateMobileNumberPageViewModel which used to send code.
    /// </summary>
    public class UpdateMobileNumberPageViewModel : SeafarerBaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Holds the country list after entries with an "N/A" prefix are removed, the rest sorted
        /// by Id, and a fixed set of countries moved to the top.
        /// </summary>
        private List<CountriesResponse> _countries;
        private DelegateCommand _sendCodeForUpdatePhone;
        private string _password;
        /// <summary>
        /// Holds the stored password, read from application properties or decrypted from settings
        /// in OnNavigatedTo; its ToString() is compared with the entered Password.
        /// </summary>
        private object _applicationPassword;
        private readonly IPageDialogService _dialogService;
        private string _newnumber;
        private ICrewService _crewService;
        private List<string> _countryCodeOrignal;
        private bool _showListView;
        private string _selectedCountryCode;
        private string _userCountryCode;
        private int _listViewHeight;
        private CountriesResponse _selectedCountryId;
        private string _placeHolderColor;
        private double _placeHolderOpacity;
        private CountriesResponse _selectedCountry;
        /// <summary>
        /// Keeps a success callback from starting a second alert and navigation while one is still
        /// in progress; it is cleared once NavigateAsync returns.
        /// </summary>
        private bool _isNavigated;
        private ISettingService _settingService;
        private string _countryTelePrefix;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateMobileNumberPageViewModel"/> class.
        /// </summary>
        /// <param name="exService">The exception service.</param>
        /// <param name="securityService">The security service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="pageDialogService">The dialog service.</param>
        /// <param name="crewService">The crew service.</param>
        /// <param name="settingService">The SettingService.</param>
        public UpdateMobileNumberPageViewModel(
           IExceptionService exService,
           ISecurityService securityService,
           INavigationService navigationService,
           IEventAggregator eventAggregator,
           IPageDialogService pageDialogService,
           ICrewService crewService,
           ISettingService settingService)
           : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewService = crewService;
            this._settingService = settingService;
           
        }

        #region Commands
        /// <summary>
        /// Gets the  SendCodeForUpdatePhone delegate command.
        /// </summary>
        public DelegateCommand SendCodeForUpdatePhone => 
                   _sendCodeForUpdatePhone ?? (_sendCodeForUpdatePhone = new DelegateCommand(
                   async () => await SendCodeForUpdatePhoneAction(), () => !this.Busy &&
                   !string.IsNullOrEmpty(this.Password) &&
                   !string.IsNullOrEmpty(this.Newnumber)
                   && this.SelectedCountryId != null)
                       .ObservesProperty(() => this.Password)
                       .ObservesProperty(() => this.Newnumber).ObservesProperty(() => this.SelectedCountryId));

        #endregion
        /// <summary>
        /// Gets or sets the ListViewHeight property.
        /// </summary>
        public int ListViewHeight
        {
            get
            {
                return this._listViewHeight;
            }
            set
            {
                SetProperty(ref this._listViewHeight, value);
            }
        }

        /// <summary>
        /// Set to true whenever SelectedCountryCode receives a non-null value; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool isSelectionDone
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UserCountryCode property.
        /// </summary>
        public string UserCountryCode
        {
            get
            {
                return this._userCountryCode;
            }
            set
            {
                SetProperty(ref this._userCountryCode, value);
            }
        }


        /// <summary>
        /// Gets or sets the SelectedCountryCode property.
        /// </summary>
        public string SelectedCountryCode
        {
            get
            {
                return this._selectedCountryCode;
            }
            set
            {
                // Only a non-null code is copied into UserCountryCode; a null is still stored
                // below, and the list is hidden either way.
                if (value != null)
                {
                    UserCountryCode = value;
                    isSelectionDone = true;
                }
               
                SetProperty(ref this._selectedCountryCode, value);
                // Hides the country list after every assignment, so picking a code closes the
                // dropdown.
                ShowListView = false;
            }
        }

        /// <summary>
        /// Gets or sets the ShowListView property.
        /// </summary>
        public bool ShowListView
        {
            get
            {
                return this._showListView;
            }
            set
            {
                // The callback runs only when the value changes, and it raises PropertyChanged for
                // ShowListView a second time after SetProperty's own notification.
                SetProperty(ref this._showListView, value, ()
                   => RaisePropertyChanged(nameof(ShowListView)));
            }
        }
        /// <summary>
        /// Gets or sets the Telephone code of all countries (Orignal Format)
        /// </summary>
        public List<string> CountryCodeOrignal
        {
            get
            {
                return this._countryCodeOrignal;
            }
            set
            {
                SetProperty(ref this._countryCodeOrignal, value);
            }
        }
        /// <summary>
        /// Gets or sets the Countries
        /// </summary>
        public List<CountriesResponse> Countries
        {
            get
            {
                return _countries;
            }
            set
            {
                SetProperty(ref _countries, value);
            }
        }
        /// <summary>
        /// Gets or sets the Telephone Prefix
        /// </summary>
        public string CountryTelePrefix
        {
            get
            {
                return _countryTelePrefix;
            }
            set
            {
                // Only the exact text "e.g.+91" keeps the dark green colour; any other value,
                // including a real prefix such as "+91", switches to "PlaceHolderColor".
                if (value == "e.g.+91") //Demo Country Code
                    PlaceHolderColor = "darkGreen";
                else
                    PlaceHolderColor = "PlaceHolderColor";
               
                SetProperty(ref _countryTelePrefix, value);
            }
        }
        /// <summary>
        /// Gets or sets the Country
        /// </summary>
        public CountriesResponse SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }
            set
            {
                SetProperty(ref _selectedCountry, value);
            }
        }
        /// <summary>
        /// Gets or sets the Telephone Placeholder Opacity.
        /// </summary>
        public double PlaceHolderOpacity
        {
            get
            {
                return this._placeHolderOpacity;
            }
            set
            {
                SetProperty(ref this._placeHolderOpacity, value);
            }
        }
        /// <summary>
        /// Gets or sets the Telephone Placeholder Color.
        /// </summary>
        public string PlaceHolderColor
        {
            get
            {
                return this._placeHolderColor;
            }
            set
            {
                SetProperty(ref this._placeHolderColor, value);
            }
        }
        /// <summary>
        /// Gets or sets the SelectedCountryId property.
        /// </summary>
        public CountriesResponse SelectedCountryId
        {
            get
            {
                return this._selectedCountryId;
            }
            set
            {
                if (value != null)
                {
                    // For a TelexPrefix of "91" the prefix becomes "+91". The CountryTelePrefix
                    // setter then sets the colour to "PlaceHolderColor", so the next line must
                    // come after it to restore dark green.
                    CountryTelePrefix = "+" + value.TelexPrefix;
                    PlaceHolderColor = "darkGreen";
                    PlaceHolderOpacity = 1; //PlaceHolder text will have the proper opacity and it will be visible
                }
                else
                {
                    // Clearing the selection puts back the resource example text and the normal
                    // placeholder colour.
                    CountryTelePrefix = SeafarerResources.CountryCodeEx;
                    PlaceHolderColor = "PlaceHolderColor";
                    PlaceHolderOpacity = 1; //PlaceHolder text will have the proper opacity and it will be visible
                }
                // The send command observes this property, so assigning it re-evaluates whether
                // the command can run.
                SetProperty(ref this._selectedCountryId, value);
            }
        }

        /// <summary>
        /// Gets or sets the Newnumber
        /// </summary>
        public string Newnumber
        {
            get
            {
                return _newnumber;
            }
            set
            {
                SetProperty(ref _newnumber, value);
            }
        }
        /// <summary>
        /// Gets or sets the Password
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        /// <summary>
        /// Called when the Page Navigate to other Page (Overrided Function).
        /// </summary>
        /// <param name="parameters">It's contains parameter which pass from another page.</param>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // Starts with the example prefix at opacity 0.8; selecting or clearing a country later
            // raises the opacity to 1.
            base.OnNavigatingTo(parameters);
            CountryTelePrefix = SeafarerResources.CountryCodeEx; //Demo Country Code
            PlaceHolderColor = "darkGreen";
            PlaceHolderOpacity = 0.8;
        }
        /// <summary>
        /// Called when the Page is Visible(Overrided Function).
        /// </summary>
        /// <param name="parameters">It's contains parameter which pass from another page.</param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // These resource keys are localised into the user's selected language before the page
            // is used.
            List<string> keys = new List<string> { "UpdateNumber", "EnterPasswordPlaceholder", "CountryCode", "Newnumber", "ButtonOk" };
            SetSelectedLanguageByKey(keys);

            // If Application.Current is null, the expression evaluates to false and the
            // settings-based path below is used.
            if(Application.Current?.Properties.ContainsKey("Password") ?? false)
            {  
               _applicationPassword = Application.Current.Properties["Password"];
            }
            else
            {
                //This implementation is for Session uept case as Application.Current.Properties.ContainsKey("Password") will
                //be False
                AppSetting lastUid = await _settingService.GetSettingForLatestUser();
                // The latest user's setting value serves as the key for decrypting the secure
                // login key below.
                var Uid = lastUid?.SettingValue;
                AppSetting SecureKeySetting = await _settingService.GetSecureLoginKey();
                // If either setting is missing, _applicationPassword keeps its previous value,
                // which is null on a first visit.
                if (SecureKeySetting?.SettingValue != null && Uid != null)
                {
                    _applicationPassword = VAppCrypto.Decrypt(SecureKeySetting.SettingValue, Uid.Trim());
                }
            }

            // Countries must be loaded before the parameter is applied, because the lookup below
            // matches against the loaded list.
            await GetCountries();
            if (parameters.ContainsKey("CrewCountry"))
            {
                CountriesResponse TempSelectedCountryId = parameters.GetValue<CountriesResponse>("CrewCountry");
                // If the parameter is null, the first country is chosen, which is IND when it is
                // present, since it is moved to the top. If no Id matches or Countries is null,
                // the result is null and the prefix resets to the example text. Without the
                // "CrewCountry" key, nothing is pre-selected.
                SelectedCountryId = TempSelectedCountryId == null ? Countries?.FirstOrDefault() : Countries?.FirstOrDefault(x => x.Id ==
                TempSelectedCountryId.Id);
            }
        }
        #region MethodsToExpandDefaultCountryLists
        /// <summary>
        /// Is used to  Get Countries
        /// </summary>
        private async Task GetCountries()
        {
            try
            {
                // Prefixes are compared in upper case, so "n/a" and "N/A" are both treated as
                // missing.
                string NA = "N/A";
                // When offline, the method returns before setting Busy, so AllowNavigation, Busy
                // and Status are left as they were.
                if (IsConnectionEnabled)
                {
                    AllowNavigation = false;
                    Busy = true;
                    List<CountriesResponse> countries = null;

                    // The callback stores the service result; if it never runs, countries stays
                    // null and Countries is not changed.
                    await this.InvokeAsync(() => _crewService.GetCountries(), (res) =>
                    {
                        countries = res;
                    });

                    if (countries != null)
                    {
                        //Updates For Telephone Prefix of countries,Sorting and Some PreSeected Countries(on the top of country List)
                        countries = countries.Where(x => x.TelexPrefix.ToUpper() != NA.ToUpper()).OrderBy(x => x.Id).ToList();
                        foreach (var country in countries)
                        {
                            // An Id of "IND" with a TelexPrefix of "91" gives the display text
                            // "IND (+91)".
                            country.CountryDisplayText = $"{country.Id} (+{country.TelexPrefix})";
                        }

                        // These calls run in ascending index order. Each moved country comes from
                        // an index at or above its target, so the countries already placed keep
                        // their slots. If one country is absent, its slot stays with whatever
                        // country was already there; for example, without IND the first country in
                        // the sorted list stays at index 0.
                        SetCountryIndexBasedOnId(0, "IND", countries);
                        SetCountryIndexBasedOnId(1, "LVA", countries);
                        SetCountryIndexBasedOnId(2, "PHL", countries);
                        SetCountryIndexBasedOnId(3, "POL", countries);
                        SetCountryIndexBasedOnId(4, "RUS", countries);
                        SetCountryIndexBasedOnId(5, "UKR", countries);
                        SetCountryIndexBasedOnId(6, "USA", countries);
                        Countries = countries;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is true only while the exception service handles the error.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Runs after a successful load or a caught exception, but not after the offline early
            // return.
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }
        /// <summary>
        /// Is used to  Set Country Index Based On Id
        /// </summary>
        private static void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            // Does nothing when no country has this Id; otherwise FindIndex picks the first match.
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                var vmFeed = sourceCountries.FindIndex(x => x.Id == countryId);
                var vm = sourceCountries[vmFeed];
                // The entry is removed and then inserted at the target slot. For [A, B, IND] with
                // index 0, removal gives [A, B] and insertion gives [IND, A, B].
                sourceCountries.RemoveAt(vmFeed);
                sourceCountries.Insert(index, vm);
            }
        }
        #endregion
        /// <summary>
        /// Is used to  Send Code For Update Phone Action
        /// </summary>
        private async Task SendCodeForUpdatePhoneAction()
        {
            try
            {
                // When the session is out, the action ends without any alert.
                if (!App.IsSessionOut)
                {
                    // Connectivity is checked before any input validation, so an offline user sees
                    // only the no-connection alert.
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.PopupDialogGeneralInfo,
                        SeafarerResources.CommonNoInternetConenction,
                        SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                    else
                    {
                        // Checks run in this order: password present, number present, digits only,
                        // then more than six characters. Only the first failing check shows an
                        // alert.
                        if (string.IsNullOrEmpty(Password))
                        {
                            IsPopUpDisplayed = true;
                            await _dialogService.DisplayAlertAsync(SeafarerResources.MissingPassword,
                            SeafarerResources.EnterPassword,
                            SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                        else if (string.IsNullOrEmpty(Newnumber))
                        {
                            await _dialogService.DisplayAlertAsync(SeafarerResources.MissingNumber,
                            SeafarerResources.EnterPhoneNumber,
                            SeafarerResources.ButtonOk);
                        }
                        else if (!string.IsNullOrWhiteSpace(Newnumber) && !IsValidMobileNumber())
                        {
                            await DisplayAlertMessage(SeafarerResources.ValidMobileNumber);
                        }                        
                        else if (!string.IsNullOrEmpty(Newnumber) && Newnumber.Length <= 6)
                        {
                            await DisplayAlertMessage(SeafarerResources.LessThanMobileNumberValidationMsg);
                        }
                        else
                        {
                            // Busy stays true until the password check fails or the service call
                            // returns.
                            Busy = true;
                            // A mismatch between the entered password and the stored one shows the
                            // ChangeMobilePwd alert and sends no code.
                            if (_applicationPassword.ToString() != Password)
                            {
                                IsPopUpDisplayed = true;
                                await _dialogService.DisplayAlertAsync(SeafarerResources.PopupDialogGeneralInfo,
                                SeafarerResources.ChangeMobilePwd,
                                SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                                Busy = false;
                            }
                            else
                            {
                                // Sends the country's ISOA3 code, not its telephone prefix,
                                // together with the raw digits and the current cancellation token.
                                await this.InvokeAsync(() => _crewService.SendPhoneNumberVerificationCode(SelectedCountryId.ISOA3, 
                                    Newnumber, 
                                    GetCurrentCancellationToken()), async (success) =>
                                {
                                    if (success)
                                    {
                                        NavigationParameters navParams = new NavigationParameters();
                                        navParams.Add("countryCode", SelectedCountryId.ISOA3);
                                        navParams.Add("newNumber", Newnumber);
                                        if (!_isNavigated)
                                        {
                                            _isNavigated = true;

                                            IsPopUpDisplayed = true;
                                            await _dialogService.DisplayAlertAsync(SeafarerResources.Success,
                                            SeafarerResources.NewCodeSent,
                                            SeafarerResources.ButtonOk);
                                           
                                            IsPopUpDisplayed = false;
                                            // The verification page receives "countryCode" (the
                                            // ISOA3 value) and "newNumber" as navigation
                                            // parameters.
                                            await Navigation.NavigateAsync("ChangePhoneVericationPage", navParams);
                                            _isNavigated = false;
                                        }
                                    }
                                    else
                                    {
                                        IsPopUpDisplayed = true;
                                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error,
                                        SeafarerResources.TryAgain,
                                        SeafarerResources.ButtonOk);
                                        IsPopUpDisplayed = false;
                                    }
                                });
                                Busy = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the action is logged with the popup flag set around the
                // call, and Busy is cleared so the page is not left busy.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
            }
        }
     
        /// <summary>
        /// Returns false for empty or whitespace input; otherwise, the pattern accepts only the
        /// ASCII digits 0 to 9, and IgnoreCase has no effect on that character class.
        /// </summary>
        private bool IsValidMobileNumber()
        {
            if (string.IsNullOrWhiteSpace(Newnumber))
                return false;

            string pattern = "^[0-9]*$";            
            return Regex.IsMatch(Newnumber, pattern, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Shows an error alert with the given message, keeping IsPopUpDisplayed true only while
        /// the dialog is open.
        /// </summary>
        private async Task DisplayAlertMessage(string message)
        {
            IsPopUpDisplayed = true;
            await _dialogService.DisplayAlertAsync(SeafarerResources.Error,
                                           message,
                                          SeafarerResources.ButtonOk);
            IsPopUpDisplayed = false;
        }
    }
}
