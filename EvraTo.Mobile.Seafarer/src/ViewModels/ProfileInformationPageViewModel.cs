/*
 * Backs the seafarer profile page, which has four collapsible sections (personal details, PPE
 * sizes, availability and airports) and commands that open related pages. A section's data is
 * loaded when that section is opened, and opening one section closes the other three. Profile,
 * uniform size, physical, next-of-kin and overview results from the crew service are written to
 * the local store through ISettingService, keyed by the crew ID read from application properties.
 * With no data connection the user gets an alert, and some loads then read the stored copy
 * instead. Each arrival on the page reloads next-of-kin and crew details, and reloads availability
 * or airports when the returning page sets a flag for it.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;


namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ProfileInformationPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// The four visibility flags are an accordion: ShowAndCollapseDetails sets at most one of
        /// them true when it opens a section.
        /// </summary>
        private bool _personalDetailsVisibility;
        private bool _PPEDetailsVisibility;
        private bool _AvailabilityVisibility;
        private bool _AirportVisibility;
        private DelegateCommand<object> _expandDetailListCommand;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly ICrewService _crewService;
        private ISecurityService _security;
        private CrewMemberDetails _crewDetails;
        private CrewMemberOverview _crewOverviewDetails;
        private CrewUniformSizes _uniformSizes;
        private BoilerSuitSizes _availableBoilderSuitSize;
        private PhysicalCharacteristics _crewPhysicalInfo;
        private DelegateCommand _editPPEDetailsCommand;
        private DelegateCommand _availabilityCommand;
        private DelegateCommand _serviceHistoryCommand;
        private DelegateCommand _appraisalCommand;
        private DelegateCommand _bankAccountCommand;
        private DelegateCommand _myDocumentsCommand;
        private DelegateCommand _CrewTeamDetailCommand;
        private DelegateCommand _NavigateToNOKListPageCommand;
        /// <summary>
        /// Read once in the constructor and then used as the key for every local read and write; it
        /// stays null if the CrewID property is absent.
        /// </summary>
        private string _seafarereCrewID;
        private List<NextOfKinDetails> _NextOfKinList;
        private string _NextOfKinListRecordCountText;
        private AvailabilityResponse _availabilityResponse;
        private bool _nextOfKinRecordMissing;
        private string _gatewayAirportName;
        private bool _isAirportListAvailable;
        /// <summary>
        /// GetAirport fills _internationalAirportName, _internationalAirportId and
        /// _airportCountryId, and AddEditAirport sends the ID and country ID to the edit page, so
        /// the airport section must have loaded first for them to be filled.
        /// </summary>
        private string _internationalAirportName;
        private string _internationalAirportId;
        private string _domesticAirportName;
        private string _airportCountryId;
        private List<GatewayAirport> _gatewayAirport;
        private GatewayAirport _selectedGatewayAirport;
        private DelegateCommand _addEditAirportCommand;

        public ProfileInformationPageViewModel(
            ISecurityService security,
            IPageDialogService pageDialogService,
            IExceptionService ex,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISettingService setting,
            IAppSettings appSettings,
            ICrewService crewService,
            ICrewingService crewingService) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _crewService = crewService;
            _security = security;
            CrewingService = crewingService;
            // Application.Current.Properties is a dictionary, so the key is checked first; reading
            // a missing key through the indexer would throw.
            if (Application.Current.Properties.ContainsKey("CrewID"))
                SeafarereCrewID = Convert.ToString(Application.Current.Properties["CrewID"]);
        }

        public string SeafarereCrewID
        {
            get { return _seafarereCrewID; }
            set { SetProperty(ref _seafarereCrewID, value); }
        }

        public ICrewService CrewService
        {
            get { return _crewService; }
        }

        public CrewMemberDetails CrewDetails
        {
            get { return _crewDetails; }
            set { SetProperty(ref _crewDetails, value); }
        }
        public List<NextOfKinDetails> NextOfKinList
        {
            get { return _NextOfKinList; }
            set { SetProperty(ref _NextOfKinList, value); }
        }

        public string NextOfKinListRecordCountText
        {
            get { return _NextOfKinListRecordCountText; }
            set { SetProperty(ref _NextOfKinListRecordCountText, value); }
        }

        public bool IsNextOfKinRecordMissing
        {
            get { return _nextOfKinRecordMissing; }
            set { SetProperty(ref _nextOfKinRecordMissing, value); }
        }

        public CrewMemberOverview CrewOverviewDetails
        {
            get { return _crewOverviewDetails; }
            set { SetProperty(ref _crewOverviewDetails, value); }
        }

        public CrewUniformSizes UniformSizes
        {
            get { return _uniformSizes; }
            set { SetProperty(ref _uniformSizes, value); }
        }

        public BoilerSuitSizes AvailableBoilderSuitSize
        {
            get { return _availableBoilderSuitSize; }
            set { SetProperty(ref _availableBoilderSuitSize, value); }
        }

        public PhysicalCharacteristics CrewPhysicalInfo
        {
            get { return _crewPhysicalInfo; }
            set { SetProperty(ref _crewPhysicalInfo, value); }
        }
        public bool PersonalDetailsVisibility
        {
            get { return _personalDetailsVisibility; }
            set { SetProperty(ref _personalDetailsVisibility, value); }
        }

        public bool PPEDetailVisibility
        {
            get { return _PPEDetailsVisibility; }
            set { SetProperty(ref _PPEDetailsVisibility, value); }
        }

        public bool AvailabilityVisibility
        {
            get { return _AvailabilityVisibility; }
            set { SetProperty(ref _AvailabilityVisibility, value); }
        }

        public bool AirportVisibility
        {
            get { return _AirportVisibility; }
            set { SetProperty(ref _AirportVisibility, value); }
        }

        /// <summary>
        /// Used for availability data, while the crew service provides profile, size, physical,
        /// next-of-kin, overview and airport data.
        /// </summary>
        public ICrewingService CrewingService { get; }

        /// <summary>
        /// The command parameter picks a section by its string name; see ShowAndCollapseDetails for
        /// the accepted names.
        /// </summary>
        public DelegateCommand<object> ExpandDetailListCommand
        {
            get
            {
                return _expandDetailListCommand ??= new DelegateCommand<object>(ShowAndCollapseDetails);
            }
        }

        public DelegateCommand AvailabilityCommand
        {
            get
            {
                // NavigateToPage sets Busy while it runs, and ObservesProperty re-checks the !Busy
                // condition, so this and the other observing commands cannot start a second
                // navigation until the first one ends.
                return _availabilityCommand ??= new DelegateCommand(async () => await NavigateToPage("AvailabilityPage"),() => !Busy)
                    .ObservesProperty(() => Busy);
            }
        }

        public AvailabilityResponse AvailabilityResponse
        {
            get { return _availabilityResponse; }
            set { SetProperty(ref _availabilityResponse, value); }
        }

        public DelegateCommand ServiceHistoryCommand
        {
            get
            {
                return _serviceHistoryCommand ??= new DelegateCommand(async () => await NavigateToPage("SeaServiceHistoryPage"), () => !Busy)
                    .ObservesProperty(() => Busy);
            }
        }

        public DelegateCommand AppraisalCommand
        {
            get
            {
                return _appraisalCommand ??= new DelegateCommand(async () => await NavigateToPage("AppraisalPage"), () => !Busy)
                    .ObservesProperty(() => Busy);
            }
        }

        public DelegateCommand BankAccountCommand
        {
            get
            {
                return _bankAccountCommand ??= new DelegateCommand(async () => await NavigateToPage("BankAccountListPage"), () => !Busy)
                    .ObservesProperty(() => Busy);
            }
        }

        public DelegateCommand EditPPEDetailsCommand
        {
            get
            {
                // Unlike the page navigation commands, this one has no Busy condition.
                return _editPPEDetailsCommand ??= new DelegateCommand(async () => await EditPPEDetailsAction());
            }
        }

        public DelegateCommand MyDocumentsCommand
        {
            get
            {
                return _myDocumentsCommand ??= new DelegateCommand(async () => await NavigateToPage("MyDocumentsPage"), () => !Busy)
                    .ObservesProperty(() => Busy);
            }
        }

        public DelegateCommand CrewTeamDetailCommand
        {
            get
            {
                return _CrewTeamDetailCommand ??= new DelegateCommand(async () => await NavigateToPage("CrewTeamDetailPage"), () => !Busy).ObservesProperty(() => Busy);
            }
        }

        public bool IsAirportListAvailable
        {
            get { return _isAirportListAvailable; }
            set { SetProperty(ref _isAirportListAvailable, value); }
        }

        public string GatewayAirportName
        {
            get { return _gatewayAirportName; }
            set { SetProperty(ref _gatewayAirportName, value); }
        }

        public string InternationalAirportName
        {
            get { return _internationalAirportName; }
            set { SetProperty(ref _internationalAirportName, value); }
        }

        public string DomesticAirportName
        {
            get { return _domesticAirportName; }
            set { SetProperty(ref _domesticAirportName, value); }
        }

        public GatewayAirport SelectedGatewayAirport
        {
            get { return _selectedGatewayAirport; }
            set { SetProperty(ref _selectedGatewayAirport, value); }
        }

        public List<GatewayAirport> GatewayAirports
        {
            get { return _gatewayAirport; }
            set { SetProperty(ref _gatewayAirport, value); }
        }

        public DelegateCommand AddEditAirportCommand
        {
            // No Busy condition here either; the page is opened with whatever airport IDs the last
            // GetAirport call stored.
            get => _addEditAirportCommand ?? (_addEditAirportCommand = new DelegateCommand(async () => await AddEditAirport()));
        }

        public DelegateCommand NavigateToNOKListPageCommand
        {
            get
            {
                return _NavigateToNOKListPageCommand ??= new DelegateCommand(async () => await NavigateToPage("NextOfKinListPage"),() => !Busy)
                   .ObservesProperty(() => Busy);
            }
        }

        /// <summary>
        /// async void because a DelegateCommand&lt;object&gt; handler cannot return a Task. Tapping
        /// an open section closes it, and tapping a closed one loads its data and closes the rest.
        /// Any parameter that is not one of the four string constants, including a non-string,
        /// matches no case and does nothing.
        /// </summary>
        private async void ShowAndCollapseDetails(object parameter)
        {
            switch (parameter)
            {
                case "PersonalDetails":
                    if (!PersonalDetailsVisibility)
                    {
                        // The personal section is made visible before its data is loaded, while
                        // the other three sections are made visible only after their loads finish.
                        PersonalDetailsVisibility = true;
                        // The bool result tells whether live data was fetched. It is not checked,
                        // so the section opens even when only stored data, or none, is available.
                        var getCrewDetails = await GetSeafarerProfileDetail();
                        AirportVisibility = false;
                        PPEDetailVisibility = false;
                        AvailabilityVisibility = false;
                    }
                    else PersonalDetailsVisibility = false;
                    break;

                case "PPEDetails":
                    if (!PPEDetailVisibility)
                    {
                        // Sizes are loaded before physical characteristics, and each call can show
                        // its own no-connection alert, so going offline here can give two alerts
                        // in a row.
                        var getCrewUniformSizes = await GetCrewUniformSizes();
                        var getCrewPhysicalCharacteristics = await GetCrewPhysicalCharacteristics();
                        PPEDetailVisibility = true;
                        AirportVisibility = false;
                        PersonalDetailsVisibility = false;
                        AvailabilityVisibility = false;
                    }
                    else PPEDetailVisibility = false;
                    break;

                case "Availability":
                    if (!AvailabilityVisibility)
                    {
                        // If there is no connection, AvailabilityResponse keeps its earlier value
                        // and the section still opens.
                        await GetAvailabilityDetails();
                        AvailabilityVisibility = true;
                        AirportVisibility = false;
                        PersonalDetailsVisibility = false;
                        PPEDetailVisibility = false;
                    }
                    else AvailabilityVisibility = false;
                    break;
                case "Airports":
                    if (!AirportVisibility)
                    {
                        // Reloads the airport list each time the section is opened, so a change
                        // saved on the add/edit page appears the next time it is expanded.
                        await GetAirport();
                        AirportVisibility = true;
                        AvailabilityVisibility = false;
                        PersonalDetailsVisibility = false;
                        PPEDetailVisibility = false;
                    }
                    else AirportVisibility = false;
                    break;

            }
        }

        private async Task AddEditAirport()
        {
            try
            {
                // Nothing is done when the session has ended. Errors during navigation are
                // reported through Exception.Error, and IsPopUpDisplayed is true for the duration
                // of that call.
                if (!App.IsSessionOut)
                {
                    // If GetAirport found no international airport, both values are empty strings.
                    var param = new NavigationParameters
                    {
                        { "InternationalAirportId", _internationalAirportId},
                        { "CountryId",_airportCountryId }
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

        private async Task GetAirport()
        {
            // InvokeAsync receives the service call and a callback that stores the list; the lines
            // after it read GatewayAirports, so they depend on that callback having run first.
            await InvokeAsync(
                   () => _crewService.GetGatewayAirport(GetCurrentCancellationToken()),
                   (List<GatewayAirport> airports) =>
                   {
                       GatewayAirports = airports;
                   });

            // Types are matched case-insensitively through ToLower, so "Gateway" and "GATEWAY"
            // both count. Only the first entry of each type is used.
            SelectedGatewayAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "gateway").FirstOrDefault();
            IsAirportListAvailable = GatewayAirports != null && GatewayAirports.Any();
            // For example, an airport with Id "ABC" and AirportName "Sample Field" gives "ABC -
            // Sample Field". With no gateway entry the name is null.
            GatewayAirportName = SelectedGatewayAirport != null ? SelectedGatewayAirport?.Airport.Id + " - " + SelectedGatewayAirport?.Airport.AirportName : null;

            var internationalAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "international").FirstOrDefault();
            _airportCountryId = internationalAirport != null ? internationalAirport.Airport.CountryId : "";
            // With no international entry, the label shows a prompt to add one, and the ID and
            // country ID become empty strings, not null.
            InternationalAirportName = internationalAirport != null ? internationalAirport.Airport.Id + " - " + internationalAirport.Airport.AirportName : "Please add international airport";
            _internationalAirportId = internationalAirport != null ? internationalAirport.Airport.Id : "";

            var domesticAirport = GatewayAirports?.Where(x => x.Type.ToLower() == "domestic").FirstOrDefault();
            // The domestic name is null when there is no domestic entry, as for the gateway
            // airport.
            DomesticAirportName = domesticAirport != null ? domesticAirport.Airport.Id + " - " + domesticAirport.Airport.AirportName : null;
        }

        private async Task GetAvailabilityDetails()
        {
            // Unlike the size and profile loads, there is no stored copy to use when offline. The
            // method just alerts and returns.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }

            await InvokeAsync(() => CrewingService.GetAvailabilityDetails(GetCurrentCancellationToken()), (AvailabilityResponse result) => AvailabilityResponse = result);
        }

        private async Task EditPPEDetailsAction()
        {
            try
            {
                if (!App.IsSessionOut)
                {
                    var parameter = new NavigationParameters();
                    // Loads the sizes if the PPE section was never opened, so the edit page gets
                    // current values. If that load fails or finds nothing, both parameters are
                    // null.
                    if (UniformSizes == null)
                    {
                        await GetCrewUniformSizes();
                    }
                    parameter.Add("BoilerSuitSize", UniformSizes?.BoilerSuitSizeDescription);
                    // The shoe size is sent in centimetres, as held in ShoeSizeCm.
                    parameter.Add("ShoeSize", UniformSizes?.ShoeSizeCm);
                    await Navigation.NavigateAsync("EditPPEDetailsPage", parameter);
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
        /// Shared by the navigation commands. Sessions that have ended and empty page names do
        /// nothing. AvailabilityPage and NextOfKinListPage get parameters, and every other page is
        /// opened without any.
        /// </summary>
        private async Task NavigateToPage(string pageName)
        {
            try
            {
                if (App.IsSessionOut)
                    return;

                if (!string.IsNullOrEmpty(pageName))
                {
                    Busy = true;
                    if (pageName == "AvailabilityPage")
                    {
                        var param = new NavigationParameters();
                        // The current status comes from the loaded crew details when present.
                        // Otherwise it comes from the "FriendStatus" application property; if that
                        // key is absent, the indexer throws and the catch below reports the error.
                        if (CrewDetails == null)
                        {
                            var FriendlyStatus = Application.Current.Properties["FriendStatus"].ToString();
                            param.Add("CurrentStatus", FriendlyStatus);
                        }
                        else
                        {
                            param.Add("CurrentStatus", CrewDetails?.FriendlyStatus);
                        }
                        await Navigation.NavigateAsync(pageName, param);
                    }
                    else if (pageName == "NextOfKinListPage")
                    {
                        var param = new NavigationParameters();
                        // Sends the list loaded in OnNavigatedTo. It may be null if that load was
                        // offline or has not finished.
                        param.Add("NextOfKinList", NextOfKinList);
                        await Navigation.NavigateAsync(pageName, param);
                    }
                    else
                    {
                        await Navigation.NavigateAsync(pageName);
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            // Runs after both the normal and the error path, so Busy is always cleared. The early
            // return for an ended session comes before Busy is set, so it leaves nothing to clear.
            Busy = false;
        }

        /// <summary>
        /// Returns true only when the live call completed. When offline it fills UniformSizes from
        /// the local store for this crew ID and returns false; on an exception it reports the error
        /// and returns false.
        /// </summary>
        private async Task<bool> GetCrewUniformSizes()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    UniformSizes = await _settingService.GetCrewUniformSizes(SeafarereCrewID);
                    return false;
                }

                await InvokeAsync(() => CrewService.GetCrewUniformSizes(GetCurrentCancellationToken()), (CrewUniformSizes result) => UniformSizes = result);

                if (UniformSizes != null)
                {
                    // The fetched result is tagged with the crew ID so that the stored copy can be
                    // found again by the offline path above.
                    UniformSizes.CrewId = SeafarereCrewID;
                    var record = await _settingService.GetCrewUniformSizes(SeafarereCrewID);
                    // Copies the key of any stored record onto the fresh result before saving, so
                    // the saved object carries the same CrewUniformSizesId as the existing one.
                    if (record != null) UniformSizes.CrewUniformSizesId = record.CrewUniformSizesId;
                    await _settingService.SaveCrewUniformSizes(UniformSizes);
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Works like GetCrewUniformSizes: offline reads the stored copy, online fetches, tags with
        /// the crew ID and saves, and the bool reports whether the live call completed.
        /// </summary>
        private async Task<bool> GetCrewPhysicalCharacteristics()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    CrewPhysicalInfo = await _settingService.GetPhysicalCharacteristics(SeafarereCrewID);
                    return false;
                }

                await InvokeAsync(
                    () => CrewService.GetCrewPhysicalCharacteristics(GetCurrentCancellationToken()),
                    (PhysicalCharacteristics result) => CrewPhysicalInfo = result
                );

                // Only a non-null result is tagged with the crew ID before the save.
                if (CrewPhysicalInfo != null) CrewPhysicalInfo.CrewId = SeafarereCrewID;
                await _settingService.SavePhysicalCharacteristics(CrewPhysicalInfo);
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// When offline it takes the first stored detail record for this crew ID. Online it calls
        /// the service only when CrewDetails is still null, so details already loaded by
        /// GetCrewDetailsForPCN are reused, formatted and saved here.
        /// </summary>
        private async Task<bool> GetSeafarerProfileDetail()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    CrewDetails = (await _settingService.GetCrewMemberDetailsByUser(SeafarereCrewID)).FirstOrDefault();
                    return false;
                }

                if (CrewDetails == null)
                {
                    await InvokeAsync(
                    () => CrewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()),
                    (CrewMemberDetails result) => CrewDetails = result);
                }

                if (CrewDetails != null)
                {
                    // For example, FirstName "X", MiddleName "Y" and LastName "Z" give "X Y Z",
                    // and a null MiddleName gives "X Z". An empty MiddleName is not null, so it
                    // gives two spaces between the names.
                    CrewDetails.FullName = CrewDetails.FirstName + " " + (CrewDetails.MiddleName != null ? CrewDetails.MiddleName + " " : "") + CrewDetails.LastName;
                    // After trimming, a gender starting with uppercase "M" becomes the localized
                    // Male text, and any other value, including a lowercase "m", becomes the
                    // localized Female text.
                    CrewDetails.Gender = CrewDetails.Gender.Trim().StartsWith("M") ? SeafarerResources.Male : SeafarerResources.Female;
                    // The details are changed in place, so the bound labels are told to read them again.
                    RaisePropertyChanged(nameof(CrewDetails));
                    await _settingService.SaveCrewMemberDetails(CrewDetails);
                }

                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Always calls the service, even if details are already loaded, and only builds FullName.
        /// The gender text is not rewritten and nothing is saved, which GetSeafarerProfileDetail
        /// does.
        /// </summary>
        private async Task GetCrewDetailsForPCN()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }

            // Replaces CrewDetails with the fresh result each time the page is shown, so the
            // personal section then works with this object.
            await InvokeAsync(
             () => CrewService.GetSeafarerProfileDetail(GetCurrentCancellationToken()),
             (CrewMemberDetails result) => CrewDetails = result);

            if (CrewDetails != null)
            {
                CrewDetails.FullName = CrewDetails.FirstName + " " + (CrewDetails.MiddleName != null ? CrewDetails.MiddleName + " " : "") + CrewDetails.LastName;

            }
        }

        /// <summary>
        /// When offline it alerts and returns false without reading a stored list, so NextOfKinList
        /// keeps its previous value.
        /// </summary>
        private async Task<bool> GetNextOfKinList()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                await InvokeAsync(
                    () => CrewService.GetNextOfKinSummaryList(GetCurrentCancellationToken()),
                    (List<NextOfKinDetails> result) => NextOfKinList = result
                );
                // Sets the count label before the loop below; the loop changes only names and
                // status, so the count stays correct.
                SetNextOfKinRecordFoundText();
                if (NextOfKinList != null && NextOfKinList.Any())
                {
                    foreach (var item in NextOfKinList)
                    {
                        // For example, Name "X" and Surname "Z" give "X Z", and IsPrimary true
                        // gives "Primary", otherwise "Secondary".
                        item.FullName = $"{item.Name} {item.Surname}";
                        item.Status = item.IsPrimary ? "Primary" : "Secondary";
                    }
                }

                // The list is saved after the display fields are filled, so the stored entries
                // carry FullName and Status as well.
                await _settingService.SaveNextOfKinList(NextOfKinList);
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Null or empty gives "Missing" and sets the missing flag. One entry gives "1 Record", and
        /// three give "3 Records".
        /// </summary>
        private void SetNextOfKinRecordFoundText()
        {
            if (NextOfKinList == null || !NextOfKinList.Any())
            {
                NextOfKinListRecordCountText = "Missing";
                IsNextOfKinRecordMissing = true;
            }
            else if (NextOfKinList.Count == 1)
            {
                NextOfKinListRecordCountText = $"{NextOfKinList.Count} Record";
                IsNextOfKinRecordMissing = false;
            }
            else
            {
                NextOfKinListRecordCountText = $"{NextOfKinList.Count} Records";
                IsNextOfKinRecordMissing = false;
            }
        }

        /// <summary>
        /// Same pattern as the other loads: alert and false when offline, otherwise fetch, tag with
        /// the crew ID, save to the local store and return true.
        /// </summary>
        private async Task<bool> GetCrewOverviewDetails()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }

                await InvokeAsync(
                    () => CrewService.GetCrewOverViewDetails(GetCurrentCancellationToken()),
                    (CrewMemberOverview result) => CrewOverviewDetails = result
                );

                if (CrewOverviewDetails != null)
                {
                    CrewOverviewDetails.CrewId = SeafarereCrewID;
                    await _settingService.SaveCrewMemberOverview(CrewOverviewDetails);
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// async void because it overrides a void navigation callback. A page returning here can
        /// pass "refreshAvailability" or "RefreshAirport" set to true to reload that section. The
        /// next-of-kin list and crew details reload on every arrival, one after the other.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The key check comes first so that a missing key does not lead to reading a value
            // that is not there; a present key set to false reloads nothing.
            if (parameters.ContainsKey("refreshAvailability"))
            {
                if (parameters.GetValue<bool>("refreshAvailability"))
                {
                    await GetAvailabilityDetails();
                }
            }

            if (parameters.ContainsKey("RefreshAirport"))
            {
                if (parameters.GetValue<bool>("RefreshAirport"))
                {
                    await GetAirport();
                }
            }

            await GetNextOfKinList();
            // Runs after the next-of-kin load, so when offline the user sees that alert and then a
            // second one from this call.
            await GetCrewDetailsForPCN();
        }

        /// <summary>
        /// Runs before the page appears, so labels are set to the selected language before it is
        /// shown.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // Only the keys in this list are passed to SetSelectedLanguageByKey on each navigation
            // to this page.
            var keys = new List<string>()
            {
                "PersonalDetailsTitle","Availability","PPEMeasurement","NextOfKinDetailsTitle","CrewTeamDetail","DocAndCert","ServiceHistory",
                "Name", "RankTitle","PcnTitle","FullNameTitle", "StatusTitle","NationalityTitle","DobTitle", "GenderTitle","MaritalStatusTitle",
                "NextAvailableDate","Height","Weight","ShoeSize","BoilerSuitSize","TaxOriginCountry","TaxNo","SocialSecurityOriginCountry","SocialSecurityNo",
                "BankAccount","Appraisals","Profile","Airports", "GatewayAirport","InternationalAirport","PlaceOfBirthDetail"
            };
            SetSelectedLanguageByKey(keys);
        }
    }
}
