/*
 * Backs a page where a crew member edits their primary postal address, with email and phone shown
 * alongside and phone changes sent to a separate page. On first navigation it fills the fields
 * either from navigation parameters or, when arriving from the profile checklist, by fetching crew
 * details, the address and the country list from ICrewService. The country list is reordered so
 * that a fixed set of ids comes first, and the stored country and state are preselected.
 * Submitting checks the fields in a fixed order, sends the address as a key/value dictionary to
 * UpdateAddress and shows a status panel. Closing that panel after a success goes back with an
 * "UpdateContactDetails" flag. The shared Busy flag turns the commands off while work is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Services.Services;
using System.Dynamic;
using System.Net.Http;
using Microsoft.AppCenter.Analytics;
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class UpdateContactDetailsPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Set to true only by a successful UpdateDetails call. CloseStatusCommandAction reads it
        /// to choose between going back and just hiding the status panel.
        /// </summary>
        private bool _isStatusSuccess;
        private DelegateCommand _closeStatusCommand;
        private DelegateCommand _changePhoneCommand;
        private string _emailId;
        private string _phone;
        private string _addressLine1;
        private string _addressLine2;
        private string _addressLine3;
        private string _city;
        private List<CountriesResponse> _countries;
        private List<LookupDto> _states;
        private CountriesResponse _countriesSelecteItem;
        private LookupDto _stateSelecteItem;
        /// <summary>
        /// The address being edited. It comes from the "ContactDetails" parameter or from
        /// GetPrimaryAddressDetails, and it supplies the country and state to preselect and the
        /// addressId sent on update.
        /// </summary>
        private CrewPrimaryAddressDetailsResponse _primaryAddress;
        private UpdateAddressResponse _updateAddressResponse;
        private UpdateCrewResponse _updateNearestAirportResponse;
        /// <summary>
        /// Crew record whose primary email and mobile number fill EmailId and Phone.
        /// </summary>
        private CrewMemberDetails _seafarer;
        private string _postalCode;
        private string _nearAirport;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly ICrewService _crewService;
        public UpdateContactDetailsPageViewModel(ISecurityService security,
            IPageDialogService pageDialogService, IExceptionService ex, IEventAggregator eventAggregator,
            INavigationService navigationService, ISettingService setting, IAppSettings appSettings,
            ICrewService crewService) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _crewService = crewService;
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value, () => EmailId);
        }

        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value, () => Phone);
        }

        public string AddressLine1
        {
            get => _addressLine1;
            set => SetProperty(ref _addressLine1, value, () => AddressLine1);
        }

        public string AddressLine2
        {
            get => _addressLine2;
            set => SetProperty(ref _addressLine2, value, () => AddressLine2);
        }

        public string AddressLine3
        {
            get => _addressLine3;
            set => SetProperty(ref _addressLine3, value, () => AddressLine3);
        }
        
        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value, () => City);
        }

        public List<CountriesResponse> Countries
        {
            get => _countries;
            set => SetProperty(ref _countries, value, () => Countries);
        }

        public List<LookupDto> States
        {
            get => _states;
            set => SetProperty(ref _states, value, () => States);
        }

        public CountriesResponse CountriesSelectedItem
        {
            get => _countriesSelecteItem;
            set => SetProperty(ref _countriesSelecteItem, value, () => CountriesSelectedItem);
        }

        public LookupDto StateSelecteItem
        {
            get => _stateSelecteItem;
            set => SetProperty(ref _stateSelecteItem, value, () => StateSelecteItem);
        }

      
        public string PostalCode
        {
            get => _postalCode;
            set => SetProperty(ref _postalCode, value, () => PostalCode);
        }
        
        public string NearestAirport
        {
            get => _nearAirport;
            set => SetProperty(ref _nearAirport, value);
        }

        private DelegateCommand _submitCommand;
        /// <summary>
        /// Created lazily on first access. ObservesProperty re-runs the !Busy check whenever Busy
        /// changes, so the button is off while a save is in progress.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ??
            (_submitCommand = new DelegateCommand(async () => await UpdateDetails(), () => !Busy)
               .ObservesProperty(() => Busy));


        private DelegateCommand _getStatesCommand;
        /// <summary>
        /// Passes the current country's Id, or null when no country is selected. With a null id,
        /// GetStates returns after its connectivity check without loading anything.
        /// </summary>
        public DelegateCommand GetStatesCommand => _getStatesCommand ?? (_getStatesCommand = new DelegateCommand(async () => await GetStates(CountriesSelectedItem?.Id), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand CloseStatusCommand =>
            _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Unlike the other commands, this one has no CanExecute, so it is not turned off by Busy.
        /// </summary>
        public DelegateCommand ChangePhoneCommand =>
           _changePhoneCommand ?? (_changePhoneCommand = new DelegateCommand(async () => await ChangePhoneCommandAction()));

        /// <summary>
        /// Localized strings are applied on every navigation. Fields are filled only for a New
        /// navigation, so coming back to this page keeps whatever the user has already typed.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
         
            // Get localized strings
            var keys = new List<string>
            {
                "AccountSettings",
                "ContactDetails",
                "PlaceholderEmail",
                "Phone",
                "ChangePhNEmail",
                "Address",
                "City",
                "Country",
                "SelectCountry",
                "State",
                "SelectState",
                "Postcode",
                "Save",
                "SelectCountryFirst"
            };
            SetSelectedLanguageByKey(keys);

            if (parameters == null || parameters.GetNavigationMode() != NavigationMode.New)
            {
                return;
            }
            // Both the crew and the address parameters are read before "Countries", because
            // GetCountries uses _primaryAddress to preselect the country and state.
            if (parameters.ContainsKey("CrewInfo"))
                _seafarer = parameters["CrewInfo"] as CrewMemberDetails;
            if (parameters.ContainsKey("ContactDetails"))
                _primaryAddress = parameters["ContactDetails"] as CrewPrimaryAddressDetailsResponse;
            if (_seafarer != null)
            {
                EmailId = _seafarer.CrewPrimaryEmailId;
                Phone = _seafarer.CrewPrimaryMobileNumber;
            }
            if (_primaryAddress != null)
            {
                AddressLine1 = _primaryAddress.AddressLine1;
                AddressLine2 = _primaryAddress.AddressLine2;
                AddressLine3 = _primaryAddress.AddressLine3;
                City = _primaryAddress.City;
                PostalCode = _primaryAddress.PostCode;
            }
            if (parameters.ContainsKey("Countries"))
            {
                var CountriesTemp = parameters.GetValue<List<CountriesResponse>>("Countries");
                GetCountries(CountriesTemp);
            }

            // Fetches run one after another, and the fields are set again afterwards so the
            // fetched values replace any that came in as parameters. CountriesTemp starts as an
            // empty list so that GetCountries still receives a list if the callback never assigns
            // it.
            if (parameters.ContainsKey("ProfileChecklistPage"))
            {
                await InvokeAsync(() => _crewService.GetCrewDetails(GetCurrentCancellationToken()), sf => { _seafarer = sf; });
                await InvokeAsync(() => _crewService.GetPrimaryAddressDetails(GetCurrentCancellationToken()), pa => { _primaryAddress = pa; });
                var CountriesTemp = new List<CountriesResponse>();
                await InvokeAsync(() => _crewService.GetCountries(GetCurrentCancellationToken()), countries => { CountriesTemp = countries; });
                GetCountries(CountriesTemp);
                if (_seafarer != null)
                {
                    EmailId = _seafarer.CrewPrimaryEmailId;
                    Phone = _seafarer.CrewPrimaryMobileNumber;
                }
                if (_primaryAddress != null)
                {
                    AddressLine1 = _primaryAddress.AddressLine1;
                    AddressLine2 = _primaryAddress.AddressLine2;
                    AddressLine3 = _primaryAddress.AddressLine3;
                    City = _primaryAddress.City;
                    PostalCode = _primaryAddress.PostCode;
                }
            }
        }
        /// <summary>
        /// Reorders the given list in place, then exposes it as Countries. Each call moves one id
        /// to a fixed slot, and the calls run in slot order so a later move never shifts an earlier
        /// one. For example, [A, IND, B, LVA] becomes [IND, A, B, LVA] and then [IND, LVA, A, B].
        /// An id that is absent leaves its slot to whichever country is already there. A null list
        /// throws inside the try and is logged, and Countries is then left unchanged.
        /// </summary>
        public void GetCountries(List<CountriesResponse> CountriesTemp)
        {
            try
            {
                AllowNavigation = false;
                SetCountryIndexBasedOnId(0, "IND", CountriesTemp);
                SetCountryIndexBasedOnId(1, "LVA", CountriesTemp);
                SetCountryIndexBasedOnId(2, "PHL", CountriesTemp);
                SetCountryIndexBasedOnId(3, "POL", CountriesTemp);
                SetCountryIndexBasedOnId(4, "RUS", CountriesTemp);
                SetCountryIndexBasedOnId(5, "UKR", CountriesTemp);
                SetCountryIndexBasedOnId(6, "USA", CountriesTemp);
                Countries = CountriesTemp;
                if (Countries != null && _primaryAddress != null)
                {
                    // Matches on the stored address's CountryId. When nothing matches, the
                    // selection becomes null and no states are requested.
                    CountriesSelectedItem = Countries.Where(x => x.Id == _primaryAddress.CountryId).FirstOrDefault();
                    // Not awaited, so States and StateSelecteItem may be filled after this method
                    // has returned.
                    GetStates(CountriesSelectedItem?.Id);
                }
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, exception);
                IsPopUpDisplayed = false;
            }

            // Runs after both the success path and the catch path, so navigation is always
            // re-enabled here.
            AllowNavigation = true;
            Status = "";
        }
      

        /// <summary>
        /// Only the first entry with a matching Id is moved. If, after removal, the list has fewer
        /// than index items, Insert throws, and the caller's catch handles it.
        /// </summary>
        private static void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                var sourceIndex = sourceCountries.FindIndex(x => x.Id == countryId);
                var sourceCountry = sourceCountries[sourceIndex];
                sourceCountries.RemoveAt(sourceIndex);
                sourceCountries.Insert(index, sourceCountry);
            }
        }
        
        /// <summary>
        /// On success it navigates back and passes the flag so the previous page can react.
        /// Otherwise it only hides the status panel, so the user can correct the fields and submit
        /// again.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                if (_isStatusSuccess)
                {
                    await Navigation.GoBackAsync(new NavigationParameters
                    {
                        { "UpdateContactDetails", _isStatusSuccess }
                    });
                }
                else
                    StatusVisibility = false;
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, exception);
                IsPopUpDisplayed = false;
            }

            Busy = false;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one alert for it.
        /// Busy and AllowNavigation are changed only after every check passes, so the early returns
        /// leave them as they were.
        /// </summary>
        public async Task UpdateDetails()
        {
            try
            {
                // An expired session exits silently, without any alert.
                if (App.IsSessionOut)
                {

                    return;
                }
                if (string.IsNullOrWhiteSpace(AddressLine1))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.AddressLine1,
                        SeafarerResources.EnterAddressLine,
                        SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // Length counts every character, including spaces. "Flat 1" (6 characters) is
                // rejected and "12 Main" (7 characters) is accepted.
                if (AddressLine1.Length<7)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.AddressLine1,
                        SeafarerResources.AddressRule,
                        SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (string.IsNullOrWhiteSpace(City))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.City,
                        SeafarerResources.EnterCity,
                        SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (CountriesSelectedItem == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Country,
                        SeafarerResources.PleaseSelectCountry,
                        SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if(string.IsNullOrWhiteSpace(PostalCode))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Postcode,
                        SeafarerResources.EnterPostalCode,
                        SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // Connectivity is checked after the field checks, so a user who is offline still
                // sees any field errors first.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information,
                        "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device",
                        "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                // A true result from IsEntryTextValid for any one of the five text fields blocks
                // the save with the special-character message.
                if (IsEntryTextValid(AddressLine1) || IsEntryTextValid(AddressLine2) || IsEntryTextValid(AddressLine3) || IsEntryTextValid(City) || IsEntryTextValid(PostalCode))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                AllowNavigation = false;
                Busy = true;
                    // The keys are the request field names passed to UpdateAddress. Optional lines
                    // go in even when they are null or empty.
                    var Details = new Dictionary<string, object>();
                    // addressId is sent only when a stored address with an id is known, and is
                    // otherwise left out.
                    if (_primaryAddress != null && _primaryAddress.AddressId != null)
                    {
                        Details.Add("addressId", _primaryAddress.AddressId);
                    }
                    Details.Add("addressLine1", AddressLine1);
                    Details.Add("addressLine2", AddressLine2);
                    Details.Add("addressLine3", AddressLine3);
                    Details.Add("city", City);
                    Details.Add("countryId", CountriesSelectedItem.Id);
                    Details.Add("postCode", PostalCode);
                    // The state is optional. It is sent as its Identifier only when the user has
                    // picked one.
                    if (StateSelecteItem != null)
                    {
                        Details.Add("StateCodeId", StateSelecteItem.Identifier);
                    }
                    await InvokeAsync(() => _crewService.UpdateAddress(Details), res => _updateAddressResponse = res);
                    // A null response and a response with OperationSuccess false both show the
                    // TryAgain alert. Neither opens the status panel or changes _isStatusSuccess.
                    if (_updateAddressResponse != null)
                    {
                        if (_updateAddressResponse.OperationSuccess)
                        {
                            if (_updateAddressResponse.OperationSuccess)
                            {
                                // These flags drive the status panel. Setting _isStatusSuccess
                                // makes the next CloseStatusCommand go back to the previous page.
                                _isStatusSuccess = true;
                                StatusVisibility = true;
                                SuccessVisibility = true;
                                UpdateFailed = false;
                                StatusText = SeafarerResources.UpdatedSuccessfully;
                            }
                            else
                            {
                                _isStatusSuccess = false;
                                StatusVisibility = true;
                                SuccessVisibility = false;
                                UpdateFailed = true;

                                StatusText = SeafarerResources.ErrorMessage;
                            }
                        }
                        else
                        {
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, exception);
                IsPopUpDisplayed = false;
            }
            // Reached after an update attempt or a caught exception, but not after the validation
            // returns above.
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }
        private async Task<UpdateCrewResponse> SeafarerUpdateAirport()
        {
            try
            {
                Busy = true;
                AllowNavigation = false;
                var Params = new Dictionary<string, object>
                {
                    { "crewEmailAdd" , _seafarer.CrewEmailAdd },
                    { "crwTelephone1" , string.IsNullOrWhiteSpace(_seafarer.CrwTelephone1) ? string.Empty : _seafarer.CrwTelephone1 },
                    { "refetchAfterSave", true },
                };
                UpdateCrewResponse response = null;
                await InvokeAsync(() => _crewService.UpdateCrew(Params, GetCurrentCancellationToken()), res => { response = res; });
                return response;
            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, exception);
                IsPopUpDisplayed = false;
                return null;
            }
            finally
            {
                Busy = false;
                AllowNavigation = true;
            }
        }
        /// <summary>
        /// The message text comes from the "SelectCountryFirst" key, which is one of the keys
        /// passed to SetSelectedLanguageByKey in OnNavigatingTo. The method also clears Busy after
        /// the alert closes.
        /// </summary>
        public async Task ShowSelectCountry()
        {
            IsPopUpDisplayed = true;
            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, GetDynamicStringByKey("SelectCountryFirst"), "OK");
            IsPopUpDisplayed = false;
            Busy = false;
        }

        private async Task ChangePhoneCommandAction()
        {
            try
            {
                Busy = true;
                // Passes the selected country, which may be null, to UpdateMobileNumberPage. Busy
                // stays true until the navigation call returns.
                NavigationParameters parameters = new NavigationParameters { { "CrewCountry", CountriesSelectedItem } };
                await Navigation.NavigateAsync("UpdateMobileNumberPage", parameters);

            }
            catch (Exception exception)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, exception);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        /// <summary>
        /// The connectivity check comes before the id check, so an offline device sees the alert
        /// even when no country is selected. That path also clears Busy.
        /// </summary>
        private async Task GetStates(string id)
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information,
                    "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device",
                    "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }

            if (string.IsNullOrWhiteSpace(id))
                return;

            // Stays null unless the service callback assigns it, and in that case States is set to
            // null.
            List<LookupDto> stateList = null;

            await InvokeAsync(() => _crewService.GetStates(id, GetCurrentCancellationToken()), res =>
            {
                stateList = res;
            });
            States = stateList;
            // A state is preselected only when the stored address has a StateCodeId. If no entry
            // matches, the selection becomes null.
            if (States != null && _primaryAddress?.StateCodeId != null)
            {
                StateSelecteItem = States.Where(x => x.Identifier == _primaryAddress.StateCodeId).FirstOrDefault();
            }
        }
    }
}
