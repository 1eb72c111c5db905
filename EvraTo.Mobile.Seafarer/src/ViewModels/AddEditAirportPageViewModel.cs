/*
 * Lets the user pick a country and one of its international airports, then saves that airport
 * through the crew service. On navigation it takes an airport id and a country id from the
 * parameters, or from the gateway airport of type "international" when the ProfileChecklistPage
 * key is present. It then loads the countries, moves seven listed ids to the top and loads the
 * airports for the preselected country. GetAirportCommand reloads airports for the chosen country,
 * and SaveAirportCommand checks both choices and sends the airport id. CloseStatusCommand
 * navigates back and reports whether the save succeeded, and none of the three commands can run
 * while Busy is true.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// View model for the add/edit international airport page; its selections bind to the page and
    /// its commands call back into the crew service.
    /// </summary>
    public class AddEditAirportPageViewModel : SeafarerBaseViewModel
    {
        private readonly ICrewService _crewService;
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;

        private List<CountriesResponse> _countries;
        public List<CountriesResponse> Countries
        {
            get => _countries;
            set => SetProperty(ref _countries, value);
        }

        /// <summary>
        /// Set in GetCountries from _countryId, read by GetAirportCommand for the id to load and by
        /// EnableUpdate as the required country choice.
        /// </summary>
        private CountriesResponse _countriesSelecteItem;
        public CountriesResponse CountriesSelectedItem
        {
            get => _countriesSelecteItem;
            set => SetProperty(ref _countriesSelecteItem, value);
        }

        private List<AirportDetails> _airportDetails;
        public List<AirportDetails> AirportDetails
        {
            get => _airportDetails;
            set => SetProperty(ref _airportDetails, value);
        }

        private DelegateCommand _getAirportCommand;
        private AirportDetails _selectedAirport;
        public AirportDetails SelectedAirport
        {
            get => _selectedAirport;
            set => SetProperty(ref _selectedAirport, value);
        }

        /// <summary>
        /// Filled from the same id lookup as SelectedAirport, so it is null whenever no airport
        /// matched.
        /// </summary>
        private string _selectedAirportName;
        public string SelectedAirportName
        {
            get => _selectedAirportName;
            set => SetProperty(ref _selectedAirportName, value);
        }

        private string _airportName;
        public string AirportName
        {
            get => _airportName;
            set => SetProperty(ref _airportName, value);
        }

        /// <summary>
        /// Id of the airport to preselect, matched case-insensitively in GetAirport; it is not
        /// cleared when the country changes, so another country's list usually yields no match and
        /// SelectedAirport becomes null.
        /// </summary>
        private string _airportId;
        /// <summary>
        /// Country to preselect and load airports for; the gateway branch sets it to an empty
        /// string when no international airport exists, which GetAirport skips.
        /// </summary>
        private string _countryId;
        /// <summary>
        /// Reset to false on each navigation and set true only when a preselected airport was found
        /// after loading.
        /// </summary>
        private bool _showAirportLabel;
        public bool ShowAirportLabel
        {
            get => _showAirportLabel;
            set => SetProperty(ref _showAirportLabel, value);
        }

        private DelegateCommand _saveAirportCommand;
        private DelegateCommand _closeStatusCommand;

        /// <summary>
        /// Passes null when no country is selected, which GetAirport treats as nothing to load;
        /// ObservesProperty re-evaluates CanExecute whenever Busy changes.
        /// </summary>
        public DelegateCommand GetAirportCommand => _getAirportCommand ?? (_getAirportCommand = new DelegateCommand(async () => await GetAirport(CountriesSelectedItem?.Id), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand SaveAirportCommand => _saveAirportCommand ?? (_saveAirportCommand = new DelegateCommand(async () => await SaveAirport(), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));

        public AddEditAirportPageViewModel(
           IExceptionService exService,
           ISecurityService securityService,
           INavigationService navigationService,
           IEventAggregator eventAggregator,
           ICrewService crewService,
           IPageDialogService pageDialogService
           ) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _pageDialogService = pageDialogService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Being async void, the caller resumes at the first await, and the loading below finishes
        /// later in this order: parameters, optional gateway lookup, countries, airports, label.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            base.OnNavigatingTo(parameters);

            // These keys include the ones later read through GetDynamicStringByKey in the dialogs
            // of GetAirport and EnableUpdate.
            List<String> keys = new List<string> { "AirportPageTitle", "InternationalAirportDetails", "Country", "PleaseSelectCountry", "AirportTitle", "Save", "Information", "NoAirportForSelectedCountry", "InternationalAirportDetails", "PleaseAddAirport", "ButtonOk" };
            SetSelectedLanguageByKey(keys);
            ShowAirportLabel = false;

            if (parameters.ContainsKey("InternationalAirportId"))
            {
                _airportId = parameters.GetValue<string>("InternationalAirportId");
            }

            if (parameters.ContainsKey("CountryId"))
            {
                _countryId = parameters.GetValue<string>("CountryId");
            }

            // When this key is present, the gateway lookup overrides any ids read from the
            // parameters above. An exception is caught here, so loading countries still proceeds.
            if (parameters.ContainsKey("ProfileChecklistPage"))
            {
                try
                {
                    List<GatewayAirport> GatewayAirports = new List<GatewayAirport>();

                    await InvokeAsync(
                    async () => await _crewService.GetGatewayAirport(GetCurrentCancellationToken()),
                    (List<GatewayAirport> airports) =>
                    {
                        GatewayAirports = airports;
                    });
                    // Type is lowered before comparing, so "International" also matches, and the
                    // first matching gateway airport wins.
                    var internationalAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "international")?.FirstOrDefault();
                    _countryId = internationalAirport != null ? internationalAirport?.Airport?.CountryId : "";
                    _airportId = internationalAirport != null ? internationalAirport?.Airport?.Id : "";
                }
                catch (Exception)
                {
                }
            }
            // Countries load first so that CountriesSelectedItem is set from _countryId; airports
            // then load directly by _countryId rather than from the selection.
            await GetCountries();
            await GetAirport(_countryId);
            if (SelectedAirport != null)
            {
                ShowAirportLabel = true;
            }
        }

        /// <summary>
        /// Loads countries while Busy and AllowNavigation block other actions, reorders them and
        /// selects the one matching _countryId.
        /// </summary>
        public async Task GetCountries()
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                // A local that hides the field, so the list is published through Countries only
                // after reordering.
                List<CountriesResponse> _countries = null;
                // Returning here still runs the finally block, which resets Busy, AllowNavigation
                // and Status.
                if (!IsConnectionEnabled)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }

                await InvokeAsync(
                async () => await _crewService.GetCountries(GetCurrentCancellationToken()),
                (List<CountriesResponse> res) =>
                {
                    _countries = res;
                });
                if (_countries != null && _countries.Any())
                {
                    // Each call moves one id to a fixed slot in turn, so the ids found end up in
                    // this order at the front. If "LVA" is absent, slot 1 keeps whichever country
                    // was first among the rest and "PHL" still lands at slot 2.
                    SetCountryIndexBasedOnId(0, "IND", _countries);
                    SetCountryIndexBasedOnId(1, "LVA", _countries);
                    SetCountryIndexBasedOnId(2, "PHL", _countries);
                    SetCountryIndexBasedOnId(3, "POL", _countries);
                    SetCountryIndexBasedOnId(4, "RUS", _countries);
                    SetCountryIndexBasedOnId(5, "UKR", _countries);
                    SetCountryIndexBasedOnId(6, "USA", _countries);
                    Countries = _countries;
                }
                // Uses an exact, case-sensitive Equals, unlike the lowered comparison used for
                // airport ids.
                if (_countryId != null)
                {
                    CountriesSelectedItem = Countries.Where(x => _countryId.Equals(x.Id)).FirstOrDefault();
                }

                return;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
                return;
            }
            finally
            {
                // Runs on every exit path, including the offline return and the exception path.
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Loads the airports for one country and reselects _airportId; unlike GetCountries it
        /// never sets Busy to true and only clears it on its early returns.
        /// </summary>
        private async Task GetAirport(string countryId)
        {
            // Null or blank ids return without a dialog, for example when no country is selected
            // yet.
            if (string.IsNullOrWhiteSpace(countryId))
            {
                return;
            }
            List<AirportDetails> _airport = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }
            if (countryId != null)
            {
                await InvokeAsync(
                async () => await _crewService.GetInternationalAirportListByCountry(countryId, GetCurrentCancellationToken()),
                (List<AirportDetails> res) =>
                {
                    _airport = res;
                });
            }
            // Only a null result shows the "no airport" dialog; an empty list is assigned as is
            // and no airport is selected.
            if (_airport != null)
            {
                AirportDetails = _airport;
                if (_airportId != null)
                {
                    AirportDetails = _airport;
                    if (SelectedAirport != null)
                    {
                        // Blanks the name on the previously selected object, which may still be
                        // held by the old list, before the selection is replaced.
                        SelectedAirport.AirportName = string.Empty;
                    }
                    // Both sides are lowered, so an id "ABC" matches _airportId "abc"; no match
                    // leaves both SelectedAirport and SelectedAirportName null.
                    SelectedAirport = AirportDetails.Where(x => x.Id.ToLower().Equals(_airportId.ToLower())).FirstOrDefault();
                    SelectedAirportName = AirportDetails.Where(x => x.Id.ToLower().Equals(_airportId.ToLower())).FirstOrDefault()?.AirportName;
                }
            }
            else
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Information"),
                    GetDynamicStringByKey("NoAirportForSelectedCountry"),
                             "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }
        }

        /// <summary>
        /// Moves the first country with this id to the given index and keeps the order of the
        /// others. For example, [A, USA, B] with index 0 becomes [USA, A, B]. The index must not
        /// exceed the list's count after the removal, or Insert throws.
        /// </summary>
        private static void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                int indexOfElement = sourceCountries.FindIndex(x => x.Id == countryId);
                var elementIndex = sourceCountries[indexOfElement];
                sourceCountries.RemoveAt(indexOfElement);
                sourceCountries.Insert(index, elementIndex);
            }
        }

        /// <summary>
        /// Saves the chosen airport; the offline check runs before the try, so that path is not
        /// covered by the finally block.
        /// </summary>
        private async Task SaveAirport()
        {
            AirportUpdateResponse _airport = null;
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }
            try
            {
                var res = await EnableUpdate();
                if (!res)
                {
                    return;
                }
                // Only "AirportCode" is sent; EnableUpdate has already ensured SelectedAirport is
                // not null, so the key is always added here.
                Dictionary<string, object> airport = new Dictionary<string, object>();
                if (SelectedAirport != null)
                {
                    airport.Add("AirportCode", SelectedAirport.Id);
                }
                await InvokeAsync(
                async () => await _crewService.UpdateInternationalAirport(airport, GetCurrentCancellationToken()),
                (AirportUpdateResponse result) =>
                {
                    _airport = result;
                });
                // A null result and an unsuccessful result are both shown as a failure with the
                // try-again text.
                if (_airport != null && _airport.Success)
                {
                    // SuccessVisibility also decides the RefreshAirport flag that
                    // CloseStatusCommandAction sends back.
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = SeafarerResources.SuccessfullyUpdated;
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = SeafarerResources.TryAgain;
                }
                Busy = false;
            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
                return;
            }
            finally
            {
                Busy = false;
            }
        }

        /// <summary>
        /// Checks the country before the airport and shows at most one dialog per call; it returns
        /// true only when both are chosen.
        /// </summary>
        private async Task<bool> EnableUpdate()
        {
            if (CountriesSelectedItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("InternationalAirportDetails"),
                        GetDynamicStringByKey("PleaseSelectCountry"),
                        GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }

            if (SelectedAirport == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("InternationalAirportDetails"),
                        GetDynamicStringByKey("PleaseAddAirport"),
                        GetDynamicStringByKey("ButtonOk"));
                IsPopUpDisplayed = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns to the previous page with RefreshAirport set to SuccessVisibility, which is true
        /// only after a successful save on this page.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                Busy = true;
                var parameter = new NavigationParameters();
                parameter.Add("RefreshAirport", SuccessVisibility);
                await Navigation.GoBackAsync(parameter);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Placed after the try/catch so Busy is cleared whether or not navigating back threw.
            Busy = false;
        }
    }
}
