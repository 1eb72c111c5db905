/*
 * Backs a form for adding or updating a companion ID card request. On navigation it loads
 * countries from the crew service and builds a reordered dial-code list. If a CompanionRequest was
 * passed under "CardUpdateRequest", it fills the form from it and selects its mobile country. The
 * submit command runs checks in a fixed order and stops at the first failure with an alert. It
 * then calls save or update depending on whether CcxId is set and reports the result through
 * status properties from the base class; the close command navigates back.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AddEditCompanionPageViewModel : SeafarerBaseViewModel
    {
        #region Dependency Injection

        /// <summary>
        /// Used for three calls: loading countries, saving a new request and updating an existing
        /// one.
        /// </summary>
        private readonly ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        #endregion

        #region bool properties

        /// <summary>
        /// Replaced on every navigation, either with a new empty request or with the one passed in,
        /// so edits are never kept between visits.
        /// </summary>
        private CompanionRequest _companionCardRequest;

        /// <summary>
        /// Object to hold the Companion ID Card request details
        /// </summary>
        public CompanionRequest CompanionCardRequest
        {
            get
            {
                return _companionCardRequest;
            }
            set
            {
                SetProperty(ref _companionCardRequest, value);
            }
        }

        /// <summary>
        /// Set in OnNavigatedTo from whether the request carries a CcxId; submit does not read it
        /// and checks CcxId directly.
        /// </summary>
        private bool _isUpdateRequest;

        /// <summary>
        /// To check if this is an update request 
        /// </summary>
        public bool IsUpdateRequest
        {
            get
            {
                return _isUpdateRequest;
            }
            set
            {
                SetProperty(ref _isUpdateRequest, value);
            }
        }

        private string _pageTitle;

        /// <summary>
        /// Used to set the Page Title text
        /// </summary>
        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }
            set
            {
                SetProperty(ref _pageTitle, value);
            }
        }

        /// <summary>
        /// Flipped by ShowInfoPopup, so the same tap opens and closes the popup.
        /// </summary>
        private bool _isInfoPopupVisisble;

        /// <summary>
        /// To check if the info popup should be shown or not
        /// </summary>
        public bool IsInfoPopupVisisble
        {
            get
            {
                return _isInfoPopupVisisble;
            }
            set
            {
                SetProperty(ref _isInfoPopupVisisble, value);
            }
        }

        #endregion

        #region List

        /// <summary>
        /// Built by SetCountryCodeList from Countries: entries with an "N/A" prefix are dropped and
        /// seven ids are moved to the front.
        /// </summary>
        private List<CountriesResponse> _CountryCodes;

        /// <summary>
        /// List of all the country codes from which the user would select the one that belongs to their mobile country
        /// </summary>
        public List<CountriesResponse> CountryCodes
        {
            get
            {
                return _CountryCodes;
            }
            set
            {
                SetProperty(ref _CountryCodes, value);
            }
        }

        /// <summary>
        /// Raw list as returned by the crew service, assigned in the InvokeAsync result callback.
        /// </summary>
        private List<CountriesResponse> _Countries;

        /// <summary>
        /// List of countries required for the companion id card
        /// </summary>
        public List<CountriesResponse> Countries
        {
            get
            {
                return _Countries;
            }
            set
            {
                SetProperty(ref _Countries, value);
            }
        }
        #endregion

        #region TextProperties

        private string _mobileCountryTelePrefix;

        /// <summary>
        /// Country prefix of the mobile country selected
        /// </summary>
        public string MobileCountryTelePrefix
        {
            get { return _mobileCountryTelePrefix; }
            set
            {
                // SetProperty returns false when the value is unchanged, so the colour is only
                // recomputed on a real change.
                if (SetProperty(ref _mobileCountryTelePrefix, value))
                {
                    // Only the exact text "e.g.+91" gives "darkGreen"; any real prefix such as
                    // "+44" gives "PlaceHolderColor" until a caller overrides it afterwards.
                    MobilePlaceHolderColor = value == "e.g.+91" ? "darkGreen" : "PlaceHolderColor";
                }
            }
        }

        private string _placeHolderColor;

        /// <summary>
        /// Mobile phone Place holder color should be a colour specified by the client design
        /// </summary>
        public string MobilePlaceHolderColor
        {
            get { return _placeHolderColor; }
            set { SetProperty(ref _placeHolderColor, value); }
        }

        #endregion

        #region Classes

        private CountriesResponse _SelectedMobileCountryCode;

        /// <summary>
        /// To check what is the value of the country option selected from the list of country codes
        /// </summary>
        public CountriesResponse SelectedMobileCountryCode
        {
            get
            {
                return _SelectedMobileCountryCode;
            }
            set
            {
                // The prefix is set before the colour on purpose: setting the prefix triggers its
                // own colour rule, and the assignment after it overrides that. For example,
                // TelexPrefix "44" shows "+44" with "VeryDarkGreen".
                if (SetProperty(ref _SelectedMobileCountryCode, value))
                {
                    if (value != null)
                    {
                        MobileCountryTelePrefix = "+" + value.TelexPrefix;
                        MobilePlaceHolderColor = "VeryDarkGreen";
                    }
                    else
                    {
                        MobileCountryTelePrefix = SeafarerResources.CountryCodeEx;
                        MobilePlaceHolderColor = "PlaceHolderColor";
                    }
                }
            }
        }
        #endregion

        #region Commands

        private DelegateCommand _validateAndRequestCompanionCardCommand;

        /// <summary>
        /// Created once on first access; unlike the two commands below it has no can-execute check,
        /// so it stays enabled while Busy.
        /// </summary>
        public DelegateCommand ValidateAndRequestCompanionCardCommand => _validateAndRequestCompanionCardCommand ?? (_validateAndRequestCompanionCardCommand = new DelegateCommand(async () =>
                                                                      await ValidateAndRequestCompanionCard()));

        private DelegateCommand _closeStatusCommand;

        // To close the open popup and get back to the companion page
        public DelegateCommand CloseStatusCommand =>
             _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () =>
                                                                      await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _infoIconTapCommand;

        // To open the Info Pop up content
        public DelegateCommand InfoIconTapCommand =>
             _infoIconTapCommand ?? (_infoIconTapCommand = new DelegateCommand(() => ShowInfoPopup(), () => !Busy).ObservesProperty(() => Busy));

        #endregion

        public AddEditCompanionPageViewModel(IExceptionService exService, ISecurityService securityService, 
                                INavigationService navigationService, IEventAggregator eventAggregator,ICrewService crewService, IPageDialogService pageDialogService) 
                                : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// Order matters: the form is reset first, then countries are awaited so CountryCodes
        /// exists before a passed request's country is matched.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            MobileCountryTelePrefix = SeafarerResources.CountryCodeEx;
            // Overrides the colour that the prefix setter on the line before just chose.
            MobilePlaceHolderColor = "darkGreen";
            IsUpdateRequest = false;
            await GetCountriesAsync();
            // Starts from an empty request so that the CcxId check below sees null and the page
            // opens in add mode when no parameter is given.
            CompanionCardRequest = new CompanionRequest();
            if (parameters.ContainsKey("CardUpdateRequest"))
            {
                CompanionCardRequest = parameters["CardUpdateRequest"] as CompanionRequest;
                if(CompanionCardRequest != null && CompanionCardRequest?.MobilePhoneCountry != null)
                {
                    // Matches the stored country id against CountryCodes by Id; if nothing
                    // matches, FirstOrDefault gives null and the selection stays empty.
                    SelectedMobileCountryCode = CountryCodes?.Where(x => x.Id.Equals(CompanionCardRequest?.MobilePhoneCountry))?.FirstOrDefault();
                }
               
            }
            // A request that already has a CcxId refers to an existing card, so the page switches
            // to update mode.
            IsUpdateRequest = CompanionCardRequest.CcxId != null;
            if (IsUpdateRequest)
            {
                PageTitle = "Update Companion Card";
            }
            else
            {
                PageTitle = "Add Companion Card";
            }
        }

        /// <summary>
        /// Each check shows one alert and returns. IsPopUpDisplayed is true only while that alert
        /// is awaited. The checks run in order: form present, forename, surname, email, and then
        /// the phone and country code pair.
        /// </summary>
        private async Task ValidateAndRequestCompanionCard()
        {
            if(CompanionCardRequest == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please fill the form", "OK");
                IsPopUpDisplayed = false;
                return;
            }
          
            if (string.IsNullOrWhiteSpace(CompanionCardRequest.Forename))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Enter forename", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(CompanionCardRequest.Surname))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Enter Surname", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            // Email is optional; it is validated only when something was typed.
            if (!string.IsNullOrWhiteSpace(CompanionCardRequest.Email) && !IsValidEmailAddress())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Enter Valid Email Id", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            // Phone number and country code must be given together: a number without a code is
            // rejected here, and a code without a number is rejected next.
            if (!string.IsNullOrWhiteSpace(CompanionCardRequest.MobilePhone) && SelectedMobileCountryCode == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please select country code", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            if (string.IsNullOrWhiteSpace(CompanionCardRequest.MobilePhone) && SelectedMobileCountryCode != null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "You have selected country code please enter mobile number", "OK");
                IsPopUpDisplayed = false;
                return;
            }
            if(!string.IsNullOrWhiteSpace(CompanionCardRequest.MobilePhone) && SelectedMobileCountryCode != null)
            {
                // Counts characters rather than digits: the phone text plus the prefix without
                // "+". For example, phone "9876543" (7) with prefix "91" (2) gives 9 and is
                // rejected, while an 8-character number gives 10 and passes.
                var mobileNoLength = CompanionCardRequest.MobilePhone.Length + SelectedMobileCountryCode.TelexPrefix.Length;
                if(mobileNoLength < 10)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Mobile number including country code should be greater than or Equal to 10 digits", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                // Copied only when a phone was entered; otherwise MobilePhoneCountry keeps
                // whatever value it already had.
                CompanionCardRequest.MobilePhoneCountry = SelectedMobileCountryCode.Id;
            }

            // A null CcxId means the card does not exist yet, so it is saved; otherwise it is
            // updated.
            if (CompanionCardRequest.CcxId == null)
            {
                await SaveCompanionCardRequest(CompanionCardRequest);
            }
            else
            {
                await UpdateCompanionCardRequest(CompanionCardRequest);
            }

        }
        private bool IsValidEmailAddress()
        {
            if (string.IsNullOrWhiteSpace(CompanionCardRequest.Email))
                return false;

            return Regex.IsMatch(CompanionCardRequest.Email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The parameter has the same name as the property, so inside this method the name refers
        /// to the argument. Only these seven fields are copied into the update object.
        /// </summary>
        private async Task UpdateCompanionCardRequest(CompanionRequest CompanionCardRequest)
        {
            Result<string> response = null;

            var companionCardUpdateRequest = new CompanionCardUpdateRequest();
            companionCardUpdateRequest.CompanionCustomerId = CompanionCardRequest.CompanionCustomerId;
            companionCardUpdateRequest.CcxId = CompanionCardRequest.CcxId;
            companionCardUpdateRequest.Forename = CompanionCardRequest.Forename;
            companionCardUpdateRequest.Surname = CompanionCardRequest.Surname;
            companionCardUpdateRequest.Email = CompanionCardRequest.Email;
            companionCardUpdateRequest.MobilePhone = CompanionCardRequest.MobilePhone;
            companionCardUpdateRequest.MobilePhoneCountry = CompanionCardRequest.MobilePhoneCountry;

            // The result callback is the only place that sets response; if it never runs, response
            // stays null and the failure branch below is shown.
            await InvokeAsync(() => _crewService.UpdateCompanionCardRequest(companionCardUpdateRequest, GetCurrentCancellationToken()), res =>
            {
                response = res;
            }, null);

            if (response != null && response.Success)
            {
                StatusVisibility = true;
                SuccessVisibility = true;
                UpdateFailed = false;
                StatusText = "Request Saved Successfully";
            }
            else
            {
                StatusVisibility = true;
                SuccessVisibility = false;
                UpdateFailed = true;
                StatusText = "Error Try Again";
            }
        }


        /// <summary>
        /// Sets CrwId on the request from the "CrewID" application property before sending it; if
        /// that value is not a string, the as cast gives null.
        /// </summary>
        private async Task SaveCompanionCardRequest(CompanionRequest CompanionCardRequest)
        {
            Result<string> response = null;
            // CcxId is null means its a new request
            // We take the Crw Id from the app properties and save it to the Object which would be sent over to the API

            CompanionCardRequest.CrwId = Xamarin.Forms.Application.Current.Properties["CrewID"] as string;

            // Same result handling as the update: the callback fills response, and null or an
            // unsuccessful result leads to the error status.
            await InvokeAsync(() => _crewService.SaveCompanionCardRequest(CompanionCardRequest, GetCurrentCancellationToken()),res =>
            {
                response = res;
            }, null);



            if (response != null && response.Success)
            {
                StatusVisibility = true;
                SuccessVisibility = true;
                UpdateFailed = false;
                StatusText = "Request Saved Successfully";
            }
            else
            {
                StatusVisibility = true;
                SuccessVisibility = false;
                UpdateFailed = true;
                StatusText = "Error Try Again";
            }
        }


        #region Private Methods
        /// <summary>
        /// Any exception from loading or building the list is passed to the base exception service,
        /// and IsPopUpDisplayed is set around that call. In that case CountryCodes may stay unset.
        /// </summary>
        private async Task GetCountriesAsync()
        {
            try
            {
                await InvokeAsync(async () => await _crewService.GetCountries(GetCurrentCancellationToken()), (result) => Countries = result);
                // Setting the countryId to country code list
                SetCountryCodeList();

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns with CountryCodes unchanged when Countries is null. Otherwise it filters out
        /// "N/A" prefixes (case-insensitive), sorts by Id and sets display text, for example Id
        /// "GBR" with prefix "44" gives "GBR (+44)". It then pins seven ids to the top.
        /// </summary>
        private void SetCountryCodeList()
        {
            if (Countries == null) return;
            string notApplicable = "N/A";
            List<CountriesResponse> sourceCountries = Countries.Where(x => x.TelexPrefix.ToUpper() != notApplicable.ToUpper()).OrderBy(x => x.Id).ToList(); ;
            if (sourceCountries != null)
                foreach (var item in sourceCountries)
                {
                    item.CountryDisplayText = item.Id + " (+" + item.TelexPrefix + ")";
                }
            // The calls run in sequence, and each inserts at its slot after the earlier ones are
            // placed, giving IND, LVA, PHL, and so on. An absent id is skipped; for example,
            // without IND, the first alphabetical country stays at index 0 and LVA still lands at
            // index 1.
            SetCountryIndexBasedOnId(0, "IND", sourceCountries);
            SetCountryIndexBasedOnId(1, "LVA", sourceCountries);
            SetCountryIndexBasedOnId(2, "PHL", sourceCountries);
            SetCountryIndexBasedOnId(3, "POL", sourceCountries);
            SetCountryIndexBasedOnId(4, "RUS", sourceCountries);
            SetCountryIndexBasedOnId(5, "UKR", sourceCountries);
            SetCountryIndexBasedOnId(6, "USA", sourceCountries);

            CountryCodes = sourceCountries;
        }

        /// <summary>
        /// Moves the first entry with the given Id to position index by removing and reinserting
        /// it. After the removal, index must not exceed the list count, or Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            // The Any check guards FindIndex, which would otherwise return -1 and make the
            // indexing below throw.
            bool isIndia = sourceCountries.Where(x => x.Id == countryId).Any();
            if (isIndia)
            {
                var indiaIndex = sourceCountries.FindIndex(x => x.Id == countryId);
                CountriesResponse india = sourceCountries[indiaIndex];
                sourceCountries.RemoveAt(indiaIndex);
                sourceCountries.Insert(index, india);
            }

        }

        /// <summary>
        /// Leaves the page. A navigation exception is reported through the base exception service
        /// instead of being thrown from the command.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }

        }

        /// <summary>
        /// Toggles rather than sets, so a second tap on the icon hides the popup again.
        /// </summary>
        private void ShowInfoPopup()
        {
            IsInfoPopupVisisble = !IsInfoPopupVisisble;
        }

        #endregion
    }
}
