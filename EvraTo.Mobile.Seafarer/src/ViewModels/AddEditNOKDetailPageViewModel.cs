/*
 * Backs a next-of-kin form: it binds the form fields, validates them into a shared
 * NextOfKinDetails record, and saves, deletes or restores that record. On arrival it loads
 * localized labels, then fetches countries, relationship types, genders and nationalities in
 * sequence; only after that does it fill the form from a passed-in record and keep a JSON clone as
 * a snapshot. Saving runs one validation pass that copies picker values into the record and merges
 * mobile, telephone and email entries into its ContactDetails. It then calls the crew service and
 * navigates back with refresh flags. Leaving without a successful save puts the snapshot back into
 * the navigation parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AddEditNOKDetailPageViewModel : SeafarerBaseViewModel
    {
        #region Private Fields

        private List<CountriesResponse> _Countries;

        /// <summary>
        /// Holds the same country objects as Countries with "N/A" telex prefixes dropped and a
        /// fixed set moved to the top; the mobile and telephone code pickers and the edit lookups
        /// read from this list.
        /// </summary>
        private List<CountriesResponse> _CountryCodes;
        private DelegateCommand _DeleteNOKDetailCommand;
        private List<Lookup> _Genders;
        private List<Lookup> _Nationalities;
        private DelegateCommand<string> _OpenCloseDeleteNOKPopupCommand;
        private readonly IPageDialogService _pageDialogService;
        private DelegateCommand _SaveNOKDetailCommand;
        private CountriesResponse _SelectedCountry;
        private CountriesResponse _SelectedMobileCountryCode;
        private Lookup _SelectedGender;
        private Lookup _SelectedNationality;
        private List<RelationshipTypesResponse> _Relationships;
        private RelationshipTypesResponse _SelectedRelationship;
        private readonly ICrewService _crewService;
        private readonly ICrewingService _crewingService;
        private string _dateOfBirth;
        private string _mobileNumber;
        private string _telephoneNumber;
        private string _emailId;
        /// <summary>
        /// The record being added or edited. Edit navigation replaces it with the passed-in record,
        /// and validation writes picker and contact values straight into it before it is sent.
        /// </summary>
        private NextOfKinDetails _NextOfKinDetails = new NextOfKinDetails();
        private bool _canBePrimary;
        /// <summary>
        /// Starts empty for a new record; in edit mode it is replaced by the record's own
        /// AddressDetails instance, so form edits to the address land directly on the record.
        /// </summary>
        private AddressDetails _addressDetails = new AddressDetails();
        /// <summary>
        /// Set only from the save call's result, and read again in OnNavigatedFrom to decide
        /// whether the snapshot must be restored.
        /// </summary>
        private bool savedNextOfKinDetailSuccess;
        /// <summary>
        /// JSON clone taken before the form is filled, so it holds the record as it was when the
        /// page opened.
        /// </summary>
        private NextOfKinDetails _nextOfKinDetailsCloneObject;
        private string _mobileCountryTelePrefix;
        private string _placeHolderColor;
        private string _TelephonePlaceHolderColor;
        private CountriesResponse _selectedTelephoneCountryCode;
        private string _telephoneCountryTelePrefix;
        /// <summary>
        /// The first mobile, telephone and email entries found when an existing record is loaded.
        /// Validation matches contact entries against their ContactId to decide whether to update
        /// an entry or add a new one; they stay null for a new record.
        /// </summary>
        private ContactDetails _mobile;
        private ContactDetails _telephone;
        private ContactDetails _email;

        #endregion Private Fields


        #region Constructors

        public AddEditNOKDetailPageViewModel(IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            ICrewService crewService, ICrewingService crewingService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;

            _crewingService = crewingService;
            // The prefix is set first because its setter also changes MobilePlaceHolderColor; the
            // explicit colour assignment after it is what takes effect.
            MobileCountryTelePrefix = SeafarerResources.CountryCodeEx;

            MobilePlaceHolderColor = "darkGreen";
            TelephoneCountryTelePrefix = SeafarerResources.CountryCodeEx;

            TelephonePlaceHolderColor = "darkGreen";
        }

        #endregion Constructors

        #region Public Properties


        public List<CountriesResponse> Countries
        {
            get => _Countries;
            set => SetProperty(ref _Countries, value);
        }

        public List<CountriesResponse> CountryCodes
        {
            get => _CountryCodes;
            set => SetProperty(ref _CountryCodes, value);
        }

        public List<Lookup> Genders
        {
            get => _Genders;
            set => SetProperty(ref _Genders, value);
        }

        public List<Lookup> Nationalities
        {
            get => _Nationalities;
            set => SetProperty(ref _Nationalities, value);
        }

        public NextOfKinDetails NextOfKinDetails
        {
            get => _NextOfKinDetails;
            set => SetProperty(ref _NextOfKinDetails, value);
        }

        public NextOfKinDetails NextOfKinDetailsCloneObject
        {
            get => _nextOfKinDetailsCloneObject;
            set => SetProperty(ref _nextOfKinDetailsCloneObject, value);
        }


        public List<RelationshipTypesResponse> Relationships

        {
            get => _Relationships;
            set => SetProperty(ref _Relationships, value);
        }

        public CountriesResponse SelectedCountry

        {
            get => _SelectedCountry;
            set => SetProperty(ref _SelectedCountry, value);
        }

        /// <summary>
        /// When the selection changes, the prefix setter runs first and picks its own colour, then
        /// the colour assigned here overwrites it. For example, selecting a country whose
        /// TelexPrefix is "44" sets the prefix to "+44" and ends with "VeryDarkGreen". Clearing the
        /// selection resets the prefix to the example text and ends with "PlaceHolderColor".
        /// </summary>
        public CountriesResponse SelectedMobileCountryCode
        {
            get => _SelectedMobileCountryCode;
            set
            {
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

        /// <summary>
        /// SetProperty returns false when the value is unchanged, so the colour is recomputed only
        /// on a real change. Only the exact text "e.g.+91" gives "darkGreen"; any other prefix
        /// gives "PlaceHolderColor".
        /// </summary>
        public string MobileCountryTelePrefix
        {
            get => _mobileCountryTelePrefix;
            set
            {
                if (SetProperty(ref _mobileCountryTelePrefix, value))
                {
                    MobilePlaceHolderColor = value == "e.g.+91" ? "darkGreen" : "PlaceHolderColor";
                }
            }
        }

        public string MobilePlaceHolderColor
        {
            get => _placeHolderColor;
            set => SetProperty(ref _placeHolderColor, value);
        }

        /// <summary>
        /// Same flow as SelectedMobileCountryCode, applied to the telephone prefix and its colour.
        /// </summary>
        public CountriesResponse SelectedTelephoneCountryCode
        {
            get => _selectedTelephoneCountryCode;
            set
            {
                if (SetProperty(ref _selectedTelephoneCountryCode, value))
                {
                    if (value != null)
                    {
                        TelephoneCountryTelePrefix = "+" + value.TelexPrefix;
                        TelephonePlaceHolderColor = "VeryDarkGreen";
                    }
                    else
                    {
                        TelephoneCountryTelePrefix = SeafarerResources.CountryCodeEx;
                        TelephonePlaceHolderColor = "PlaceHolderColor";
                    }
                }
            }
        }

        public string TelephoneCountryTelePrefix
        {
            get => _telephoneCountryTelePrefix;
            set
            {
                if (SetProperty(ref _telephoneCountryTelePrefix, value))
                {
                    TelephonePlaceHolderColor = value == "e.g.+91" ? "darkGreen" : "PlaceHolderColor";
                }
            }
        }

        public string TelephonePlaceHolderColor
        {
            get => _TelephonePlaceHolderColor;
            set => SetProperty(ref _TelephonePlaceHolderColor, value);
        }

        public Lookup SelectedGender
        {
            get => _SelectedGender;
            set => SetProperty(ref _SelectedGender, value);
        }

        public Lookup SelectedNationality
        {
            get => _SelectedNationality;
            set => SetProperty(ref _SelectedNationality, value);
        }

        public RelationshipTypesResponse SelectedRelationship
        {
            get => _SelectedRelationship;
            set => SetProperty(ref _SelectedRelationship, value);
        }

        public string DateOfBirth
        {
            get => _dateOfBirth;
            set => SetProperty(ref _dateOfBirth, value);
        }

        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }

        public string TelephoneNumber
        {
            get => _telephoneNumber;
            set => SetProperty(ref _telephoneNumber, value);
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value);
        }

        public AddressDetails AddressDetails
        {
            get => _addressDetails;
            set => SetProperty(ref _addressDetails, value);
        }

        /// <summary>
        /// Set from the navigation parameters: false when another primary next of kin already
        /// exists, and forced back to true when the record being edited is itself the primary.
        /// </summary>
        public bool CanBePrimary
        {
            get => _canBePrimary;
            set => SetProperty(ref _canBePrimary, value);
        }

        /// <summary>
        /// Each command is created on first access and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand DeleteNOKDetailCommand => _DeleteNOKDetailCommand ?? (_DeleteNOKDetailCommand = new DelegateCommand(DeleteNextOfKinDetailAsync));

        public DelegateCommand<string> OpenCloseDeleteNOKPopupCommand => _OpenCloseDeleteNOKPopupCommand ?? (_OpenCloseDeleteNOKPopupCommand = new DelegateCommand<string>(OpenCloseDeleteNOKPopup));

        /// <summary>
        /// DelegateCommand takes a synchronous Action, so the save task is wrapped in an async
        /// lambda.
        /// </summary>
        public DelegateCommand SaveNOKDetailCommand => _SaveNOKDetailCommand ?? (_SaveNOKDetailCommand = new DelegateCommand(async () => await SaveNOKDetailAsync()));
        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Validation both checks the form and copies its values onto NextOfKinDetails, so it must
        /// run before the service call; any failed check stops the save after its alert.
        /// </summary>
        private async Task SaveNOKDetailAsync()
        {
            var isValid = await ValidatedAndCreateNOKRequestAsync();
            if (!isValid)
                return;

            try
            {
                // The callback stores the service's boolean result. If the call throws, the flag
                // keeps its previous value.
                await InvokeAsync(async () => await _crewService.SaveNextOfKinDetail(NextOfKinDetails, GetCurrentCancellationToken()),
                       (result) => { savedNextOfKinDetailSuccess = result; });
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised only while the exception service handles the error,
                // then lowered again.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }

            // On success the page confirms and goes back. On failure the page stays open with the
            // user's edits intact.
            if (savedNextOfKinDetailSuccess)
            {
                await DisplayAlertAsync();

                var parameters = new NavigationParameters();

                // A non-empty NextOfKinId means an existing record was edited, so the id and a
                // detail refresh flag are passed back as well. The list refresh flag is sent in
                // every case.
                if (NextOfKinDetails != null && !string.IsNullOrEmpty(NextOfKinDetails.NextOfKinId))
                {
                    parameters.Add("NextOfKinId", NextOfKinDetails.NextOfKinId);
                    parameters.Add("ShouldRefreshNOKDetail", savedNextOfKinDetailSuccess);
                }

                parameters.Add("ShouldRefreshNOKList", savedNextOfKinDetailSuccess);

                await Navigation.GoBackAsync(parameters);
            }

        }


        /// <summary>
        /// Deleting is a cancel-flagged save, not a separate delete call. IsCancelled is set on the
        /// shared record before the call and cleared again if the call fails. This method is async
        /// void because DelegateCommand takes an Action, so exceptions outside the try are not
        /// observed by the caller.
        /// </summary>
        private async void DeleteNextOfKinDetailAsync()
        {
            // The confirmation popup is dismissed first, so the success alert does not appear
            // behind it.
            ClosePopup();
            var deleteNextOfKinDetailSuccess = false;
            // The crew id is read from the application properties at delete time, the same way
            // validation sets it before a save.
            NextOfKinDetails.CrewId = GetApplicationPropertyValue("CrewID");
            NextOfKinDetails.IsCancelled = true;
            try
            {
                await InvokeAsync(async () => await _crewService.SaveNextOfKinDetail(NextOfKinDetails, GetCurrentCancellationToken()),
                        (result) =>
                        {
                            deleteNextOfKinDetailSuccess = result;
                        });
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }

            // After the call, IsCancelled reflects whether the delete went through. For example, a
            // false result or a caught exception leaves it false again.
            NextOfKinDetails.IsCancelled = deleteNextOfKinDetailSuccess;

            // Only a successful delete shows an alert; a failed one is only logged by the catch
            // block.
            if (deleteNextOfKinDetailSuccess)
            {
                await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Success"),
                                GetDynamicStringByKey("DeleteSuccessFully"),
                                GetDynamicStringByKey("ButtonOk"));
            }
        }

        private async Task DisplayAlertAsync()
        {
            // The choice depends on NextOfKinId: an empty id gives the add message and any other
            // id gives the update message.
            var message = string.IsNullOrEmpty(NextOfKinDetails.NextOfKinId) ?
            SeafarerResources.CommonAddSuccessFullyMsg : SeafarerResources.CommonUpdateSuccessFullyMsg;

            await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Success"),
                            message,
                            GetDynamicStringByKey("ButtonOk"));
        }

        private void OpenCloseDeleteNOKPopup(string parameter)
        {
            // Only the exact string "Open" shows the popup. Any other parameter, including null,
            // pops the top popup instead.
            if (parameter == "Open")
            {
                // The popup is given this view model as its BindingContext, so it works against
                // the same commands and the same NextOfKinDetails.
                PopupNavigation.Instance.PushAsync(new DeleteNextOfKinPopup { BindingContext = this });
            }
            else
            {
                ClosePopup();
            }
        }


        private void ClosePopup()
        {
            PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Without a data connection the user is alerted and no lists are loaded. The lists then
        /// stay null, and the edit lookups in PopulateAllTheFieldsForEdit find no selections.
        /// </summary>
        private async Task PopulatePickersAsync()
        {
            if (!BaseViewModel.IsDataConnectionEnabled())
            {
                await NoInternetConnectionDisplayAlert();
                return;
            }

            // Countries load first because SetCountryCodeList builds CountryCodes from them. Each
            // loader catches its own exceptions, so one failed list does not stop the others.
            await GetCountriesAsync();
            await GetRelationShipTypesAsync();
            await GetGendersAsync();
            await GetNationalitiesAsync();
        }

        /// <summary>
        /// Every list loader follows the same pattern: InvokeAsync passes the service result to a
        /// callback that assigns the bound list, and exceptions are logged with IsPopUpDisplayed
        /// raised around the error handler.
        /// </summary>
        private async Task GetNationalitiesAsync()
        {
            try
            {
                await InvokeAsync(async () => await _crewingService.GetNationalities(GetCurrentCancellationToken()),
                        (result) => Nationalities = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        private async Task GetGendersAsync()
        {
            try
            {
                await InvokeAsync(async () => await _crewService.GetGenders(GetCurrentCancellationToken()),
                        (result) => Genders = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        private async Task GetRelationShipTypesAsync()
        {
            try
            {
                await InvokeAsync(async () => await _crewService.GetRelationshipTypes(GetCurrentCancellationToken()),
                        (result) => Relationships = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        private async Task GetCountriesAsync()
        {
            try
            {
                await InvokeAsync(async () => await _crewService.GetCountries(GetCurrentCancellationToken()),
                        (result) => Countries = result);

                // This runs inside the same try block, so an exception while building the code
                // list is logged like a failed fetch.
                SetCountryCodeList();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Builds the picker list for phone country codes from Countries and leaves Countries
        /// itself unchanged in order and content.
        /// </summary>
        private void SetCountryCodeList()
        {
            if (Countries == null) return;

            var notApplicable = "N/A";

            // The "N/A" comparison ignores case through ToUpper on both sides. The rest are sorted
            // by Id before pinning.
            var countries = Countries.Where(x => x.TelexPrefix.ToUpper() != notApplicable.ToUpper()).OrderBy(x => x.Id).ToList();
            if (countries != null)
            {
                foreach (var country in countries)
                {
                    // These are the same objects that Countries holds, so the display text is set
                    // on those entries too. For example, Id "ABC" with TelexPrefix "12" gives "ABC
                    // (+12)".
                    country.CountryDisplayText = $"{country.Id} (+{country.TelexPrefix})";
                }
            }

            // The calls run in index order, and each one moves its country into the given slot. If
            // an id is absent, its slot is filled by whatever country the sorted list has there,
            // and the next pinned country still goes to its own index.
            SetCountryIndexBasedOnId(0, "IND", countries);
            SetCountryIndexBasedOnId(1, "LVA", countries);
            SetCountryIndexBasedOnId(2, "PHL", countries);
            SetCountryIndexBasedOnId(3, "POL", countries);
            SetCountryIndexBasedOnId(4, "RUS", countries);
            SetCountryIndexBasedOnId(5, "UKR", countries);
            SetCountryIndexBasedOnId(6, "USA", countries);

            // The list is assigned only after all reordering, so the bound picker receives the
            // final order in one change.
            CountryCodes = countries;
        }

        /// <summary>
        /// Moves the single matching country to the given position by removing it and inserting it
        /// again. An id that is not in the list leaves the list unchanged.
        /// </summary>
        private void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                var indexCountryId = sourceCountries.FindIndex(x => x.Id == countryId);
                var Country = sourceCountries[indexCountryId];
                sourceCountries.RemoveAt(indexCountryId);
                sourceCountries.Insert(index, Country);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, showing its message and
        /// returning false. Values that passed earlier checks have already been written onto
        /// NextOfKinDetails, and those writes stay even if a later check fails.
        /// </summary>
        private async Task<bool> ValidatedAndCreateNOKRequestAsync()
        {
            if (string.IsNullOrWhiteSpace(NextOfKinDetails.Name))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseEnterFirstName);
                return await Task.FromResult(false);
            }

            // IsNumeric flags any digit, not only an all-digit value. For example, "Ann2" is
            // rejected here.
            if (IsNumeric(NextOfKinDetails.Name))
            {
                await DisplayAlertMessage(SeafarerResources.FirstNameNumberNotAllowed);
                return await Task.FromResult(false);
            }

            if (IsNumeric(NextOfKinDetails.MiddleNames))
            {
                await DisplayAlertMessage(SeafarerResources.MiddleNameNumberNotAllowed);
                return await Task.FromResult(false);
            }

            if (string.IsNullOrWhiteSpace(NextOfKinDetails.Surname))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseEnterLastName);
                return await Task.FromResult(false);
            }

            if (IsNumeric(NextOfKinDetails.Surname))
            {
                await DisplayAlertMessage(SeafarerResources.SurNameNumberNotAllowed);
                return await Task.FromResult(false);
            }

            if (SelectedRelationship == null || string.IsNullOrWhiteSpace(SelectedRelationship.Value))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseSelectRelationShip);
                return await Task.FromResult(false);
            }
            // The selected relationship's Value is copied onto the record only after it has passed
            // the check.
            NextOfKinDetails.RelationshipTypeId = SelectedRelationship.Value;

            if (SelectedNationality == null || string.IsNullOrWhiteSpace(SelectedNationality.Identifier))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseSelectNationality);
                return await Task.FromResult(false);
            }
            NextOfKinDetails.NationalityId = SelectedNationality.Identifier;

            // The parse runs before the empty check, so an empty or badly formatted date gets the
            // ValidDateOfBirth message from this step.
            var isValidNextOfKinDOB = IsValidNextOfKinDateOfBirth(out var nextOfKinDOB);
            if (!isValidNextOfKinDOB)
            {
                await DisplayAlertMessage(SeafarerResources.ValidDateOfBirth);
                return await Task.FromResult(false);
            }

            if (string.IsNullOrWhiteSpace(DateOfBirth))
            {
                await DisplayAlertMessage(SeafarerResources.DateOfBirth);
                return await Task.FromResult(false);
            }

            // Dates that parse but fall in a year before 1753 are rejected before DOB is stored on
            // the record.
            if (nextOfKinDOB.Year < 1753)
            {
                await DisplayAlertMessage(SeafarerResources.BirthDateLessthanValidationMsg);
                return await Task.FromResult(false);
            }
            NextOfKinDetails.DOB = nextOfKinDOB;

            if (SelectedGender == null || string.IsNullOrWhiteSpace(SelectedGender.Identifier))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseSelectGender);
                return await Task.FromResult(false);
            }
            NextOfKinDetails.GenderId = SelectedGender.Identifier;

            // A primary next of kin must have a mobile number, a telephone number and an email
            // address. For non-primary records all three may be left blank.
            if (NextOfKinDetails.IsPrimary && string.IsNullOrWhiteSpace(MobileNumber))
            {
                await DisplayAlertMessage(SeafarerResources.EnterMobileNumber);
                return await Task.FromResult(false);
            }

            // A non-empty mobile must be digits only and longer than six characters. For example,
            // "123456" is rejected and "1234567" passes.
            if (!string.IsNullOrWhiteSpace(MobileNumber) && !IsValidMobileNumber())
            {
                await DisplayAlertMessage(SeafarerResources.ValidMobileNumber);
                return await Task.FromResult(false);
            }

            if (!string.IsNullOrEmpty(MobileNumber) && MobileNumber.Length <= 6)
            {
                await DisplayAlertMessage(SeafarerResources.LessThanMobileNumberValidationMsg);
                return await Task.FromResult(false);
            }

            if (NextOfKinDetails.IsPrimary && string.IsNullOrWhiteSpace(TelephoneNumber))
            {
                await DisplayAlertMessage(SeafarerResources.EnterTelephoneNumber);
                return await Task.FromResult(false);
            }

            // Unlike the mobile number, the telephone number is checked only for length here.
            if (!string.IsNullOrEmpty(TelephoneNumber) && TelephoneNumber.Length <= 6)
            {
                await DisplayAlertMessage(SeafarerResources.LessThanTelephoneNumberValidationMsg);
                return await Task.FromResult(false);
            }

            if (NextOfKinDetails.IsPrimary && string.IsNullOrWhiteSpace(EmailId))
            {
                await DisplayAlertMessage(SeafarerResources.EnterEmailId);
                return await Task.FromResult(false);
            }

            // Email is optional unless the record is primary, but any non-empty value must match
            // the pattern in IsValidEmailAddress.
            if (!string.IsNullOrWhiteSpace(EmailId) && !IsValidEmailAddress())
            {
                await DisplayAlertMessage(SeafarerResources.ValidEmailId);
                return await Task.FromResult(false);
            }

            // The address country is required for every record and is copied into AddressDetails
            // once chosen.
            if (SelectedCountry == null || string.IsNullOrWhiteSpace(SelectedCountry.Id))
            {
                await DisplayAlertMessage(SeafarerResources.PleaseSelectCountry);
                return await Task.FromResult(false);
            }
            AddressDetails.CountryId = SelectedCountry.Id;

            // A country code is required only for a number that was entered. The contact merge
            // below reads SelectedMobileCountryCode.Id and SelectedTelephoneCountryCode.Id only in
            // those cases.
            if (!string.IsNullOrWhiteSpace(MobileNumber) && (SelectedMobileCountryCode == null || string.IsNullOrWhiteSpace(SelectedMobileCountryCode.Id)))
            {
                await DisplayAlertMessage(SeafarerResources.SelectMobileCountryCode);
                return await Task.FromResult(false);
            }

            if (!string.IsNullOrWhiteSpace(TelephoneNumber) && (SelectedTelephoneCountryCode == null || string.IsNullOrWhiteSpace(SelectedTelephoneCountryCode.Id)))
            {
                await DisplayAlertMessage(SeafarerResources.SelectTelephoneCountryCode);
                return await Task.FromResult(false);
            }

            // When the record already has contact entries, each type is merged into them. A match
            // updates the entry, or marks it inactive if the field is now blank, and no match with
            // a filled field adds a new primary entry. Entries are never removed from the list.
            if (NextOfKinDetails.ContactDetails != null && NextOfKinDetails.ContactDetails.Any())
            {
                // "VSHP00000004" is the communication type this class pairs with MobileNumber
                // throughout. An entry matches only if its ContactId equals the one captured when
                // the form was filled; for a new record that reference is null, so the comparison
                // is against null.
                var isMobileNumberRecordAlreadyExist = NextOfKinDetails.ContactDetails.Any(contact =>
                    contact.CommunicationTypeId == "VSHP00000004"
                    && Equals(contact.ContactId, _mobile?.ContactId));

                if (isMobileNumberRecordAlreadyExist)
                {
                    // Clearing the mobile field deactivates the stored entry instead of deleting
                    // it, so the change is still sent with the record.
                    if (string.IsNullOrWhiteSpace(MobileNumber))
                    {
                        NextOfKinDetails.ContactDetails
                            .Where(contact => contact.CommunicationTypeId == "VSHP00000004" && Equals(contact.ContactId, _mobile?.ContactId))
                            .FirstOrDefault().IsActive = false;
                    }
                    else
                    {
                        // Every matching entry gets the new number and the mobile country code,
                        // not only the first match.
                        var mobileContacts = NextOfKinDetails.ContactDetails
                            .Where(contact => contact.CommunicationTypeId == "VSHP00000004" && Equals(contact.ContactId, _mobile?.ContactId));
                        if (mobileContacts != null)
                        {
                            mobileContacts.ToList()?.ForEach(contact =>
                            {
                                contact.ContactValue = MobileNumber;
                                contact.CountryId = SelectedMobileCountryCode.Id;
                            });
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(MobileNumber))
                {
                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000004",
                        ContactValue = MobileNumber,
                        IsPrimary = true,
                        IsActive = true,
                        CountryId = SelectedMobileCountryCode.Id
                    });
                }

                // Same merge as the mobile, for the type paired with TelephoneNumber and the
                // telephone country code.
                var isTelephoneNumberRecordAlreadyExist = NextOfKinDetails.ContactDetails.Any(contact =>
                                        contact.CommunicationTypeId == "VSHP00000002"
                                        && Equals(contact.ContactId, _telephone?.ContactId));

                if (isTelephoneNumberRecordAlreadyExist)
                {
                    if (string.IsNullOrWhiteSpace(TelephoneNumber))
                    {
                        NextOfKinDetails.ContactDetails
                                .Where(contact => contact.CommunicationTypeId == "VSHP00000002" && Equals(contact.ContactId, _telephone?.ContactId))
                                .FirstOrDefault().IsActive = false;
                    }
                    else
                    {
                        var mobileContacts = NextOfKinDetails.ContactDetails
                    .Where(contact => contact.CommunicationTypeId == "VSHP00000002" && Equals(contact.ContactId, _telephone?.ContactId));
                        if (mobileContacts != null)
                        {
                            mobileContacts.ToList()?.ForEach(contact =>
                            {
                                contact.ContactValue = TelephoneNumber;
                                contact.CountryId = SelectedTelephoneCountryCode.Id;
                            });
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(TelephoneNumber))
                {
                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000002",
                        ContactValue = TelephoneNumber,
                        IsPrimary = true,
                        IsActive = true,
                        CountryId = SelectedTelephoneCountryCode.Id
                    });
                }

                // Same merge for the type paired with EmailId; email entries carry no CountryId,
                // so only the value is updated.
                var isEmailRecordAlreadyExist = NextOfKinDetails.ContactDetails.Any(contact =>
                                        contact.CommunicationTypeId == "VSHP00000001"
                                        && Equals(contact.ContactId, _email?.ContactId));

                if (isEmailRecordAlreadyExist)
                {
                    if (string.IsNullOrWhiteSpace(EmailId))
                    {
                        NextOfKinDetails.ContactDetails
                                .Where(contact => contact.CommunicationTypeId == "VSHP00000001" && Equals(contact.ContactId, _email?.ContactId))
                                .FirstOrDefault().IsActive = false;
                    }
                    else
                    {
                        var emailContacts = NextOfKinDetails.ContactDetails
                    .Where(contact => contact.CommunicationTypeId == "VSHP00000001" && Equals(contact.ContactId, _email?.ContactId));
                        if (emailContacts != null)
                        {
                            emailContacts.ToList()?.ForEach(contact =>
                            {
                                contact.ContactValue = EmailId;
                            });
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(EmailId))
                {
                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000001",
                        ContactValue = EmailId,
                        IsPrimary = true,
                        IsActive = true
                    });
                }
            }
            else
            {
                // With no existing entries, one new active primary entry is added per filled
                // field. The list is created on first use, so a record with all three fields blank
                // keeps whatever ContactDetails it had.
                if (!string.IsNullOrWhiteSpace(MobileNumber))
                {
                    if (NextOfKinDetails.ContactDetails == null)
                    {
                        NextOfKinDetails.ContactDetails = new List<ContactDetails>();
                    }

                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000004",
                        ContactValue = MobileNumber,
                        IsPrimary = true,
                        IsActive = true,
                        CountryId = SelectedMobileCountryCode.Id
                    });
                }

                if (!string.IsNullOrWhiteSpace(TelephoneNumber))
                {
                    if (NextOfKinDetails.ContactDetails == null)
                    {
                        NextOfKinDetails.ContactDetails = new List<ContactDetails>();
                    }

                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000002",
                        ContactValue = TelephoneNumber,
                        IsPrimary = true,
                        IsActive = true,
                        CountryId = SelectedTelephoneCountryCode.Id
                    });
                }

                if (!string.IsNullOrWhiteSpace(EmailId))
                {
                    if (NextOfKinDetails.ContactDetails == null)
                    {
                        NextOfKinDetails.ContactDetails = new List<ContactDetails>();
                    }

                    NextOfKinDetails.ContactDetails.Add(new ContactDetails
                    {
                        CommunicationTypeId = "VSHP00000001",
                        ContactValue = EmailId,
                        IsPrimary = true,
                        IsActive = true
                    });
                }
            }

            // The address checks come after the contact merge, so a failure here still leaves the
            // merged contact entries on the record.
            if (string.IsNullOrWhiteSpace(AddressDetails.AddressLine1))
            {
                await DisplayAlertMessage(SeafarerResources.EnterAddress);
                return await Task.FromResult(false);
            }

            // The form's AddressDetails is attached to the record before the city check. In edit
            // mode it is usually the record's own instance already.
            NextOfKinDetails.AddressDetails = AddressDetails;

            if (string.IsNullOrWhiteSpace(AddressDetails.City))
            {
                await DisplayAlertMessage(SeafarerResources.EnterCityField);
                return await Task.FromResult(false);
            }

            // The crew id is set last, so it is only written when every check has passed.
            NextOfKinDetails.CrewId = GetApplicationPropertyValue("CrewID");
            return await Task.FromResult(true);
        }

        private bool IsValidEmailAddress()
        {
            if (string.IsNullOrWhiteSpace(EmailId))
                return false;

            // The pattern ignores case and has no start or end anchors, so a match anywhere inside
            // EmailId is enough.
            return Regex.IsMatch(EmailId, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?", RegexOptions.IgnoreCase);
        }

        private bool IsValidNextOfKinDateOfBirth(out DateTime nextOfKinDOB)
        {
            // Only day/month/year with '/' separators is accepted, with one- or two-digit day and
            // month and a two- or four-digit year. For example "5/3/1990" parses as 5 March 1990.
            // The invariant culture is used, so '/' is matched literally.
            string[] formats = new string[] { "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
            return DateTime.TryParseExact(DateOfBirth, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out nextOfKinDOB);
        }

        private bool IsValidMobileNumber()
        {
            if (string.IsNullOrWhiteSpace(MobileNumber))
                return false;

            // The pattern accepts only the digits 0 to 9. The blank check above keeps the "*" from
            // letting an empty value pass.
            return Regex.IsMatch(MobileNumber,
                       "^[0-9]*$",
                       RegexOptions.IgnoreCase);

        }

        private bool IsNumeric(string value)
        {
            // Returns true if the value contains at least one digit anywhere; null returns false.
            return !(value is null) && value.Any(char.IsDigit);
        }

        private async Task DisplayAlertMessage(string message)
        {
            // IsPopUpDisplayed stays true for as long as the error alert is awaited, then returns
            // to false.
            IsPopUpDisplayed = true;

            await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("Error"),
                                message,
                                GetDynamicStringByKey("ButtonOk"));

            IsPopUpDisplayed = false;
        }

        /// <summary>
        /// Needs the picker lists loaded first, because selections are found by matching ids
        /// against those lists. A list that is still null gives a null selection.
        /// </summary>
        private void PopulateAllTheFieldsForEdit()
        {
            // Uses the first format that IsValidNextOfKinDateOfBirth accepts, so the text parses
            // back to the same date on save. For example, 5 March 1990 becomes "05/03/1990".
            DateOfBirth = NextOfKinDetails.DOB.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

            // Only the first entry of each communication type is shown and kept as the match
            // reference for the save merge. Further entries of the same type are left untouched.
            _mobile = NextOfKinDetails.ContactDetails?
                .Where(contact => contact.CommunicationTypeId == "VSHP00000004")?
                .FirstOrDefault();
            MobileNumber = _mobile?.ContactValue;

            _telephone = NextOfKinDetails.ContactDetails?
                .Where(contact => contact.CommunicationTypeId == "VSHP00000002")?
                .FirstOrDefault();
            TelephoneNumber = _telephone?.ContactValue;

            _email = NextOfKinDetails.ContactDetails?
                .Where(contact => contact.CommunicationTypeId == "VSHP00000001")?
                .FirstOrDefault();
            EmailId = _email?.ContactValue;

            // The form now edits the record's own address object. If the record has no address
            // this becomes null, and the AddressLine1 check in validation reads from it.
            AddressDetails = NextOfKinDetails.AddressDetails; 

            // Selections are found by id equality against the loaded lists; an id with no match
            // leaves that picker empty.
            SelectedCountry = Countries?.Where(country => country.Id == NextOfKinDetails.AddressDetails?.CountryId)?.FirstOrDefault();
            SelectedGender = Genders?.Where(gender => gender.Identifier == NextOfKinDetails.GenderId)?.FirstOrDefault();
            SelectedNationality = Nationalities?.Where(nationalty => nationalty.Identifier == NextOfKinDetails.NationalityId)?.FirstOrDefault();
            SelectedRelationship = Relationships?.Where(relationship => relationship.Value == NextOfKinDetails.RelationshipTypeId)?.FirstOrDefault();

            // Code lookups search CountryCodes, so a country whose telex prefix is "N/A" cannot be
            // found and its picker is left empty. Setting these also updates the prefix text and
            // colours through their setters.
            var mobileCountryId = NextOfKinDetails.ContactDetails?.Where(contact => contact.CommunicationTypeId == "VSHP00000004")?.FirstOrDefault()?.CountryId;
            SelectedMobileCountryCode = CountryCodes?.Where(countryCode => countryCode.Id == mobileCountryId).FirstOrDefault();
            var telephoneCountryId = NextOfKinDetails.ContactDetails?.Where(contact => contact.CommunicationTypeId == "VSHP00000002")?.FirstOrDefault()?.CountryId;
            SelectedTelephoneCountryCode = CountryCodes?.Where(countryCode => countryCode.Id == telephoneCountryId).FirstOrDefault();
        }


        #endregion Private Methods

        #region Overridden methods

        /// <summary>
        /// Prism calls this as async void, so exceptions after the first await are not returned to
        /// the caller.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var keys = new List<string>
            {
                "NextOfKinDetailsTitle",
                "PersonalDetailsTitle",
                "FirstName",
                "MiddleName",
                "LastName",
                "Relationship",
                "Nationality",
                "DateOfBirthTitle",
                "GenderTitle",
                "ContactDetails",
                "CountryCode",
                "MobileNumberTitle",
                "TelephoneNumberTitle",
                "EmailAddressTitle",
                "AddressDetails",
                "Address",
                "PostCodeTitle",
                "Country",
                "CityTitle",
                "Primary",
                "Beneficiary",
                "Dependant",
                "Save",
                "Success",
                "DeleteSuccessFully",
                "ButtonOk",
                "Error"
            };

            // The labels must be set before the awaited loads, so the page shows its text while
            // the lists are fetched.
            SetSelectedLanguageByKey(keys);

            // This is awaited before the record is filled in, because PopulateAllTheFieldsForEdit
            // looks selections up in the loaded lists.
            await PopulatePickersAsync();

            // Primary can be chosen only when no other next of kin is primary.
            if (parameters.ContainsKey("IsPrimaryAlreadyExist"))
            {
                CanBePrimary = !parameters.GetValue<bool>("IsPrimaryAlreadyExist");
            }

            if (parameters.ContainsKey("NextOfKinDetail"))
            {
                NextOfKinDetails = parameters.GetValue<NextOfKinDetails>("NextOfKinDetail");
                // A null record ends setup early; no snapshot is taken, and the empty record from
                // the field initialiser has already been replaced.
                if (NextOfKinDetails == null) return;

                // The clone is taken before any form value is copied onto the record, so it
                // captures the record as it arrived.
                NextOfKinDetailsCloneObject = ObjectCopier.CloneJson(NextOfKinDetails);
                PopulateAllTheFieldsForEdit();

                // The current primary keeps the ability to stay primary even when
                // IsPrimaryAlreadyExist made CanBePrimary false.
                if (NextOfKinDetails.IsPrimary)
                {
                    CanBePrimary = true;
                }
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            // Validation and binding edit NextOfKinDetails in place, so without a successful save
            // the record is rebuilt from the snapshot and handed back under "NextOfKinDetail".
            if (!savedNextOfKinDetailSuccess)
            {
                NextOfKinDetails = ObjectCopier.CloneJson(NextOfKinDetailsCloneObject);
                parameters.Add("NextOfKinDetail", NextOfKinDetails);
            }

            // The base handler runs after the parameters are filled, so any handling in it sees
            // the restored record.
            base.OnNavigatedFrom(parameters);
        }
        #endregion Overridden methods
    }
}
