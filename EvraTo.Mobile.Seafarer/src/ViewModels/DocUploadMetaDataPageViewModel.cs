/*
 * Collects the metadata for a seafarer document, validates it and hands it on to the upload page.
 * The metadata covers number, country, issue and expiry dates, place and issuer, plus provider,
 * type and dose dates for COVID vaccine documents. On a new navigation, OnNavigatingTo sets the
 * localized labels, loads document types and countries (from the setting service first, from the
 * document or crew service when that is empty) and the crew nationality, then pre-selects the
 * document type and country from the incoming task or document. Choosing a document type queues
 * GetDocumentDetailsAsync, whose result decides which fields are shown and whether the general or
 * the vaccine form appears. The submit commands run SaveDetails or SaveVaccineDetails, which stop
 * at the first failed rule with an alert and otherwise pass every value as navigation parameters
 * to ExpiringCertsUploadPage.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using NavigationMode = Prism.Navigation.NavigationMode;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Uses members not declared here, such as Busy, AllowNavigation, Status, IsPopUpDisplayed,
    /// Exception and Navigation. Every loader sets Busy and AllowNavigation on entry and resets
    /// them, together with Status, in its finally block.
    /// </summary>
    public class DocUploadMetaDataPageViewModel : SeafarerBaseViewModel
    {
        #region Private Varibales

        /// <summary>
        /// Backing fields for the bound form inputs. The date strings stay free text until
        /// SaveDetails or SaveVaccineDetails parse them and write them back as dd/MM/yyyy.
        /// </summary>
        private string _documentNumber;
        private string _documentCountry;
        private string _issuedPlace;
        private string _issuedDate;
        private string _issuedBy;
        /// <summary>
        /// Task received as TaskDetail. Its outcome document type id takes priority when the type
        /// is pre-selected, and the task is forwarded unchanged as TaskDetail on submit.
        /// </summary>
        private Tasks _selectedItem;
        private string _expiryDate;
        private string _vaccineDate;
        private VaccineProvider _selectedVaccineProvider;
        private VaccineType _selectedVaccineType;
        private string _vaccineCompletedOn;
        private string _pageName;
        private List<DocumentTypeResponses> _documentTypes;
        private DocumentTypeResponses _selectedDocumentType;
        /// <summary>
        /// Details of the resolved document type. Its Doc* flags decide which fields are required,
        /// and its name decides between the general and the vaccine form.
        /// </summary>
        private DocumentDetailsResponse _documentDetailsResponse;
        private List<CountriesResponse> _countries;
        private List<VaccineProvider> _vaccineProvider;
        private List<VaccineType> _vaccineType;
        private CountriesResponse _countriesSelecteItem;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly IDocumentService _documentService;
        private readonly ICrewService _crewService;
        private DelegateCommand _submitCommand;
        private DelegateCommand _submitVaccineDetailCommand;
        private DelegateCommand _showVaccineDateFieldCommand;
        private DelegateCommand _documentHelpVideoTapCommand;
        private bool _isvisible;
        private bool _isVaccineVisible;
        private bool _showFirstVaccineDateField;

        private DocGuidlinesPopUp _docGuidlinesPopup;
        private CrewDocumentUploadNationalityResponse _crewDocumentUploadNationality;
        /// <summary>
        /// Return target taken from the incoming parameters and passed on unchanged to the upload
        /// page. Both stay null when the caller sends none.
        /// </summary>
        private NavigationParameters _onCompletePageParameters;
        private string _onCompletePage;
        private bool _showDocNumber;
        private bool _showDocNumberAstrik;
        /// <summary>
        /// Both start true, so the picker is usable by default. They are switched off only when the
        /// type is fixed by the navigation parameters.
        /// </summary>
        private bool _isDocumentTypePickerVisible = true;
        private bool _isDocumentTypePickerEnable = true;
        #endregion Private Varibales

        #region Constructor

        /// <summary>
        /// Hands the exception, security, navigation and event services to the base class and keeps
        /// the rest for the loaders and dialogs below. Nothing is loaded until OnNavigatingTo.
        /// </summary>
        public DocUploadMetaDataPageViewModel(ISecurityService security,
            IPageDialogService pageDialogService,
            IExceptionService ex,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISettingService setting,
            IAppSettings appSettings,
            ICrewService crewService,
            IDocumentService documentService) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _crewService = crewService;
            _documentService = documentService;
        }

        #endregion Constructor

        #region Public properties

        public string DocumentNumber
        {
            get
            {
                return _documentNumber;
            }
            set
            {
                SetProperty(ref _documentNumber, value);
            }
        }

        public string DocumentCountry
        {
            get
            {
                return _documentCountry;
            }
            set
            {
                SetProperty(ref _documentCountry, value);
            }
        }

        public string IssuedPlace
        {
            get
            {
                return _issuedPlace;
            }
            set
            {
                SetProperty(ref _issuedPlace, value);
            }
        }

        public string IssuedDate
        {
            get
            {
                return _issuedDate;
            }
            set
            {
                SetProperty(ref _issuedDate, value);
            }
        }
        public string ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                SetProperty(ref _expiryDate, value);
            }
        }

        public string VaccineDate
        {
            get
            {
                return _vaccineDate;
            }
            set
            {
                SetProperty(ref _vaccineDate, value);
            }
        }

        public string VaccineCompletedOn
        {
            get
            {
                return _vaccineCompletedOn;
            }
            set
            {
                SetProperty(ref _vaccineCompletedOn, value);
            }
        }

        public VaccineProvider SelectedVaccineProvider
        {
            get
            {
                return _selectedVaccineProvider;
            }
            set
            {
                SetProperty(ref _selectedVaccineProvider, value);
            }
        }

        public VaccineType SelectedVaccineType
        {
            get
            {
                return _selectedVaccineType;
            }
            set
            {
                SetProperty(ref _selectedVaccineType, value);
            }
        }

        public string IssuedBy
        {
            get
            {
                return _issuedBy;
            }
            set
            {
                SetProperty(ref _issuedBy, value);
            }
        }

        public Tasks SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }

        public List<DocumentTypeResponses> DocumentTypes
        {
            get
            {
                return _documentTypes;
            }
            set
            {
                SetProperty(ref _documentTypes, value);
            }
        }

        public DocumentTypeResponses SelectedDocumentType
        {
            get
            {
                return _selectedDocumentType;
            }
            set
            {
                // SetProperty returns false for an unchanged value, so re-selecting the current
                // type does not reload its details.
                if (SetProperty(ref _selectedDocumentType, value))
                {
                    // The load is posted to the main thread and not awaited, so the setter returns
                    // at once and the details arrive later through DocumentTypeSelectedItem. A
                    // null type or an empty Id loads nothing and leaves the previous details in
                    // place.
                    if (value.IsNotNull() && !string.IsNullOrEmpty(value.Id))
                    {
                        Device.BeginInvokeOnMainThread(async () => await GetDocumentDetailsAsync(value.Id));
                    }
                }
            }
        }

        public DocumentDetailsResponse DocumentTypeSelectedItem
        {
            get
            {
                return _documentDetailsResponse;
            }
            set
            {
                // The lines below run on every assignment, even of the same value. So each details
                // load shows the general form and clears the entered fields through
                // GetDocumentDetails.
                SetProperty(ref _documentDetailsResponse, value);
                if (value != null)
                {
                    IsVisible = true;
                    GetDocumentDetails();
                }
                else
                {
                    // A null result hides the general form.
                    IsVisible = false;
                }
            }
        }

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

        public List<VaccineProvider> VaccineProvider
        {
            get
            {
                return _vaccineProvider;
            }
            set
            {
                SetProperty(ref _vaccineProvider, value);
            }
        }

        public List<VaccineType> VaccineType
        {
            get
            {
                return _vaccineType;
            }
            set
            {
                SetProperty(ref _vaccineType, value);
            }
        }

        /// <summary>
        /// The selected country object itself, not its id, is sent on as DocCountry.
        /// </summary>
        public CountriesResponse CountriesSelectedItem
        {
            get
            {
                return _countriesSelecteItem;
            }
            set
            {
                SetProperty(ref _countriesSelecteItem, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isvisible;
            }
            set
            {
                SetProperty(ref _isvisible, value);
            }
        }

        public bool IsVaccineVisible
        {
            get
            {
                return _isVaccineVisible;
            }
            set
            {
                SetProperty(ref _isVaccineVisible, value);
            }
        }

        /// <summary>
        /// Bound to the first-dose date field. SetFirstVaccineDateField sets it, and it is reset to
        /// false whenever a COVID type's details load.
        /// </summary>
        public bool ShowFirstVaccineDateField
        {
            get
            {
                return _showFirstVaccineDateField;
            }
            set
            {
                SetProperty(ref _showFirstVaccineDateField, value);
            }
        }

        /// <summary>
        /// Both flags come from DocRequiresNumber in GetDocumentDetailsAsync; the asterisk marks
        /// the number as required.
        /// </summary>
        public bool ShowDocNumber
        {
            get
            {
                return _showDocNumber;
            }
            set
            {
                SetProperty(ref _showDocNumber, value);
            }
        }

        public bool ShowDocNumberAstrik
        {
            get
            {
                return _showDocNumberAstrik;
            }
            set
            {
                SetProperty(ref _showDocNumberAstrik, value);
            }
        }

        /// <summary>
        /// Defaults to DocUploadMetaDataPage when the caller sends none, and is forwarded as
        /// PageName to the upload page.
        /// </summary>
        public string PageName
        {
            get
            {
                return _pageName;
            }
            set
            {
                SetProperty(ref _pageName, value);
            }
        }

        public CrewDocumentUploadNationalityResponse CrewDocumentUploadNationality
        {
            get
            {
                return _crewDocumentUploadNationality;
            }
            set
            {
                SetProperty(ref _crewDocumentUploadNationality, value);
            }
        }

        public bool IsDocumentTypePickerVisible
        {
            get
            {
                return _isDocumentTypePickerVisible;
            }
            set
            {
                SetProperty(ref _isDocumentTypePickerVisible, value);
            }
        }

        public bool IsDocumentTypePickerEnable
        {
            get
            {
                return _isDocumentTypePickerEnable;
            }
            set
            {
                SetProperty(ref _isDocumentTypePickerEnable, value);
            }
        }

        /// <summary>
        /// Plain property with no change notification. It is filled from the Document or Id
        /// parameter and read only by the pre-selection steps.
        /// </summary>
        public MyDocuments SelectedDocumentItem { get; set; }

        #endregion Public properties

        #region commands

        /// <summary>
        /// Each command is created once, on first read. ObservesProperty re-queries can-execute
        /// whenever Busy changes, so submitting is disabled while any load or the navigation step
        /// runs.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand
            ?? (_submitCommand = new DelegateCommand(async () => await SaveDetails(), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand SubmitVaccineDetailCommand => _submitVaccineDetailCommand
            ?? (_submitVaccineDetailCommand = new DelegateCommand(async () => await SaveVaccineDetails(), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand ShowVaccineDateFieldCommand => _showVaccineDateFieldCommand
            ?? (_showVaccineDateFieldCommand = new DelegateCommand(async () => await SetFirstVaccineDateField(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// This command has no ObservesProperty, so changes to Busy do not re-query whether it can
        /// execute. It opens the help address from the global settings in the system browser, and
        /// only when that setting is non-blank.
        /// </summary>
        public DelegateCommand DocumentHelpVideoTapCommand => _documentHelpVideoTapCommand ?? (_documentHelpVideoTapCommand = new DelegateCommand(async () =>
        {
            GlobalSetting _globalSetting = await GetGlobalSetting(false);
            if (_globalSetting != null && !string.IsNullOrWhiteSpace(_globalSetting.SeafarerMobile_DocUploadHelpUrl))
            {
                Uri Url = new UriBuilder(_globalSetting.SeafarerMobile_DocUploadHelpUrl).Uri;
                await Browser.OpenAsync(Url);
            }
        }, () => !Busy));

        #endregion commands

        #region Overrides / Navigations

        /// <summary>
        /// async void to match the void override, so navigation does not wait for the loads below.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Labels are set before the connection check, so they are localized even offline. With
            // no connection, nothing else loads.
            await CheckLanguageAsync();
            if (!IsConnectionEnabled) return;
            // Data loads only on a fresh navigation; other navigation modes skip all of the
            // loading below.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (parameters.ContainsKey(NavigationParams.OnCompletePage))
                    _onCompletePage = parameters.GetValue<string>(NavigationParams.OnCompletePage);

                if (parameters.ContainsKey(NavigationParams.OnCompletePageParameters))
                    _onCompletePageParameters = parameters.GetValue<NavigationParameters>(NavigationParams.OnCompletePageParameters);

                if (parameters.ContainsKey("PageName"))
                {
                    PageName = parameters.GetValue<string>("PageName");
                }
                else
                {
                    PageName = "DocUploadMetaDataPage";
                }
                if (parameters.ContainsKey("TaskDetail"))
                {
                    SelectedItem = parameters.GetValue<Tasks>("TaskDetail");
                }

                if (parameters.ContainsKey("Document"))
                {
                    SelectedDocumentItem = parameters.GetValue<MyDocuments>("Document");
                }
                // Checked after Document, so an Id parameter replaces any Document object. The Id
                // is stored as DocID and later used as a document type id.
                if (parameters.ContainsKey("Id"))
                {
                    SelectedDocumentItem = new MyDocuments() { DocID = parameters.GetValue<string>("Id") };
                }

                // The DocumentListCacheRefresh entry must already exist in App.Current.Properties
                // and hold a bool, or the lookup or cast throws. A true value makes
                // GetDocumentTypes skip the setting service and go straight to the document
                // service.
                bool DocumentListCacheRefresh = (bool)App.Current.Properties["DocumentListCacheRefresh"];
                // Order matters: pre-selection needs DocumentTypes, and pre-populating the country
                // needs Countries and the crew nationality.
                await GetDocumentTypes(DocumentListCacheRefresh);
                await GetCountries();
                await GetCrewDocumentUploadNationalityAsync();
                await PreSelectedItemDocumentTypeAndPickerState();
                PrePopulateCountryBasedOnCrewNationality();
                // The vaccine form starts hidden. A details load queued by the
                // SelectedDocumentType setter may still finish after this line and show it for a
                // COVID type.
                IsVaccineVisible = false;
            }
        }

        #endregion Overrides / Navigations

        #region Private Fuctions

        /// <summary>
        /// Publishes the page labels into App.Current.Resources under these keys. Dictionary
        /// lookups use lower-cased keys while the resources keep the original casing, and any key
        /// the service does not return falls back to the SeafarerResources text.
        /// </summary>
        private async Task CheckLanguageAsync()
        {
            List<string> keys = new List<string>() { "EnterDocumentName", "DocumentNumber", "Country",
            "PleaseSelectCountry", "IssueDate", "ExpiryDate", "IssuePlace", "IssuedBy", "Save",
            "VaccineType", "SelectVaccineType", "VaccineProvider", "SelectVaccineProvider",
            "FirstVaccineDoseDate", "VaccineCompletionDate" };

            // The service is used only when both stored values exist, the language is not en and
            // the variation is not gb. For example, fr with variation fr queries the service,
            // while en with us, or de with gb, uses the built-in resources.
            if (App.Current.Properties.ContainsKey("languageKey") && App.Current.Properties.ContainsKey("languageVariation") &&
                App.Current.Properties["languageKey"] as string != "en" && App.Current.Properties["languageVariation"] as string != "gb")
            {
                string langId = App.Current.Properties["languageKey"] as string;
                string variation = App.Current.Properties["languageVariation"] as string;
                List<LangDictionaryDataTable> dataTables = await _settingService.GetLangDictionaryDataList(keys.Select(x => x.ToLower()).ToList(), langId, variation);
                keys.ForEach(key =>
                {
                    string value = dataTables.Where(x => x.Key == key.ToLower()).Select(lang => lang.Value).FirstOrDefault();
                    if (value != null)
                    {
                        App.Current.Resources[key] = value;
                    }
                    else
                    {
                        App.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                    }
                });
            }
            else
            {
                keys.ForEach(key =>
                {
                    App.Current.Resources[key] = SeafarerResources.ResourceManager.GetString(key);
                });
            }
        }

        /// <summary>
        /// Takes the document type id from the task's outcome data first and from
        /// SelectedDocumentItem.DocID second. With neither, the picker stays visible and enabled.
        /// </summary>
        private async Task PreSelectedItemDocumentTypeAndPickerState()
        {
            string selectedItemDocumentTypeId = string.Empty;
            if (SelectedItem.IsNotNull() && SelectedItem.OutcomeDocumentData.IsNotNull() && SelectedItem.OutcomeDocumentData.DocumentTypeId.IsNotNullOrWhiteSpace())
            {
                selectedItemDocumentTypeId = SelectedItem?.OutcomeDocumentData?.DocumentTypeId;
            }
            else if (SelectedDocumentItem != null && SelectedDocumentItem.DocID.IsNotNullOrWhiteSpace())
            {
                selectedItemDocumentTypeId = SelectedDocumentItem.DocID;
            }
            if (!string.IsNullOrWhiteSpace(selectedItemDocumentTypeId))
            {
                // Assigning a match triggers the setter's queued details load.
                SelectedDocumentType = DocumentTypes?.Where(docType => docType.Id == selectedItemDocumentTypeId)?.FirstOrDefault();
                // When the id is not in the list, or the list is null, the details are fetched
                // directly by id so the form still gets its required-field flags.
                if (SelectedDocumentType.IsNull())
                {
                    IsDocumentTypePickerVisible = false;
                    await GetDocumentDetailsAsync(selectedItemDocumentTypeId);
                }
                // Either way the type is now fixed, so the picker is hidden and disabled.
                IsDocumentTypePickerEnable = false;
                IsDocumentTypePickerVisible = false;
            }
        }

        /// <summary>
        /// The document's own CountryIssue wins over the crew nationality. Both are matched against
        /// the country Id, and no match or a null Countries list leaves the selection null.
        /// </summary>
        private void PrePopulateCountryBasedOnCrewNationality()
        {
            if (SelectedDocumentItem != null && !string.IsNullOrWhiteSpace(SelectedDocumentItem.CountryIssue))
            {
                CountriesSelectedItem = Countries?.Where(country => country.Id == SelectedDocumentItem?.CountryIssue)?.FirstOrDefault();
            }
            else
            {
                CountriesSelectedItem = Countries?.Where(country => country.Id == CrewDocumentUploadNationality?.Country)?.FirstOrDefault();
            }
        }

        #endregion Private Fuctions

        #region Public & Protected Functions

        /// <summary>
        /// Get Document Types
        /// </summary>
        public async Task GetDocumentTypes(bool fetchFromApi = false)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;

                // This local shadows the field of the same name; the field is only set through
                // DocumentTypes at the end.
                List<DocumentTypeResponses> _documentTypes = null;
                if (!fetchFromApi)
                {
                    // Reads the list kept by the setting service, unless fetchFromApi asks for a
                    // fresh one.
                    _documentTypes = await _settingService.GetDocumentTypes();
                }

                if (_documentTypes == null || !_documentTypes.Any())
                {
                    // Offline with nothing stored, the method returns without touching
                    // DocumentTypes; the finally block still clears Busy.
                    if (!IsConnectionEnabled) return;

                    await this.InvokeAsync(() => _documentService.GetDocumentTypes(),
                        (res) =>
                        {
                            _documentTypes = res;
                        });

                    // The service result is stored back so later calls can skip the service. A
                    // null result is not stored.
                    if (_documentTypes != null) await _settingService.SaveDocumentTypes(_documentTypes);
                }

                DocumentTypes = _documentTypes;
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised only while the error is reported. The same pattern
                // wraps every dialog in this class.
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// GetCrewDocumentUploadNationalityAsync
        /// </summary>
        public async Task GetCrewDocumentUploadNationalityAsync()
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                // The result lands in CrewDocumentUploadNationality, whose Country is the fallback
                // used by PrePopulateCountryBasedOnCrewNationality.
                await this.InvokeAsync(() => _crewService.GetCrewDocumentUploadNationality(GetCurrentCancellationToken()),
                 result => CrewDocumentUploadNationality = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Loads one document type's details and configures the form from them. Assigning
        /// DocumentTypeSelectedItem runs its setter, which calls GetDocumentDetails, and that call
        /// resets Busy and AllowNavigation to idle before the rest of this method runs.
        /// </summary>
        public async Task GetDocumentDetailsAsync(string documentTypeId)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                await this.InvokeAsync(() => _documentService.GetDocumentDetails(GetCurrentCancellationToken(), documentTypeId),
                result => DocumentTypeSelectedItem = result);

                // A type whose name contains covid in any case, such as COVID-19 Vaccine, switches
                // to the vaccine form and hides the general one. A null result ends in the catch
                // block through the Name access.
                if (DocumentTypeSelectedItem.Name.ToLower().Contains("covid"))
                {
                    ShowFirstVaccineDateField = false;
                    // Providers and types are loaded before the vaccine form is made visible.
                    await GetVaccineProviderAndType();
                    IsVisible = false;
                    IsVaccineVisible = true;
                }
                else
                {
                    IsVaccineVisible = false;
                    // Clearing the vaccine values matters because the navigation step adds vaccine
                    // parameters whenever a provider is still selected.
                    SelectedVaccineProvider = null;
                    SelectedVaccineType = null;
                    VaccineDate = null;
                    VaccineCompletedOn = null;
                }

                // DocRequiresNumber is three-way: null or 0 hides the number, 1 shows it as
                // required, and any other value, such as 2, shows it as optional. SaveDetails
                // enforces the number only for 1.
                if (DocumentTypeSelectedItem.DocRequiresNumber == null || DocumentTypeSelectedItem.DocRequiresNumber == 0)
                {
                    ShowDocNumber = false;
                    ShowDocNumberAstrik = false;
                }
                else if (DocumentTypeSelectedItem.DocRequiresNumber == 1)
                {
                    ShowDocNumber = true;
                    ShowDocNumberAstrik = true;
                }
                else
                {
                    ShowDocNumber = true;
                    ShowDocNumberAstrik = false;
                }

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Get Countries
        /// </summary>
        public async Task GetCountries(bool fetchFromApi = false)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;

                // Shadows the field as in GetDocumentTypes; Countries is set only through the
                // property below.
                List<CountriesResponse> _countries = null;
                if (!fetchFromApi)
                {
                    _countries = await _settingService.GetCountries();
                }

                if (_countries == null || !_countries.Any())
                {
                    // Unlike GetDocumentTypes, being offline does not return early here; the local
                    // list simply stays null.
                    if (IsConnectionEnabled)
                    {
                        await this.InvokeAsync(() => _crewService.GetCountries(),
                            (res) =>
                            {
                                _countries = res;
                            });

                        // Saved before the reordering below, so the stored list keeps the
                        // service's order.
                        if (_countries != null) await _settingService.SaveCountries(_countries);
                    }
                }

                // Moves the seven listed ids to the top, in this order, one at a time. Countries
                // is assigned only when there is at least one country, so an empty result leaves
                // the previous list.
                if (_countries != null && _countries.Any())
                {
                    SetCountryIndexBasedOnId(0, "IND", _countries);
                    // Ascending indexes keep earlier moves in place, but an absent id reserves no
                    // slot. With LVA missing, position 1 keeps the first original country other
                    // than IND, and PHL still goes to position 2.
                    SetCountryIndexBasedOnId(1, "LVA", _countries);
                    SetCountryIndexBasedOnId(2, "PHL", _countries);
                    SetCountryIndexBasedOnId(3, "POL", _countries);
                    SetCountryIndexBasedOnId(4, "RUS", _countries);
                    SetCountryIndexBasedOnId(5, "UKR", _countries);
                    SetCountryIndexBasedOnId(6, "USA", _countries);
                    Countries = _countries;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Loads the vaccine providers and then the vaccine types, each into its list property for
        /// the vaccine form's pickers.
        /// </summary>
        public async Task GetVaccineProviderAndType()
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                // Offline, the user is told and nothing loads, so any earlier lists remain. The
                // finally block still runs on this return.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }
                await this.InvokeAsync(() => _crewService.GetVaccineProvider(GetCurrentCancellationToken()),
                      result => VaccineProvider = result);

                await this.InvokeAsync(() => _crewService.GetVaccineType(GetCurrentCancellationToken()),
                      result => VaccineType = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                Status = "";
            }
        }

        /// <summary>
        /// Moves the first country with the given id to position index and does nothing when the id
        /// is absent. The item is removed before it is inserted, so index must not exceed the list
        /// size minus one or Insert throws. Example: ids [A, B, X, C] with X moved to 0 become [X,
        /// A, B, C].
        /// </summary>
        private static void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                int indexOfIND = sourceCountries.FindIndex(x => x.Id == countryId);
                var indItem = sourceCountries[indexOfIND];
                sourceCountries.RemoveAt(indexOfIND);
                sourceCountries.Insert(index, indItem);
            }
        }

        /// <summary>
        /// Clears the document detail fields
        /// </summary>
        public void GetDocumentDetails()
        {
            // Skipped entirely once the session has ended, leaving the entered values as they are.
            if (App.IsSessionOut) return;
            try
            {
                AllowNavigation = false;
                Busy = true;

                // CountriesSelectedItem is not reset here, so a pre-populated country survives a
                // change of document type.
                DocumentNumber = string.Empty;
                DocumentCountry = string.Empty;
                IssuedDate = string.Empty;
                ExpiryDate = string.Empty;
                IssuedBy = string.Empty;
                IssuedPlace = string.Empty;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(base.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        /// <summary>
        /// Rules run in a fixed order, and the first failure shows its alert and stops.
        /// DocumentTypeSelectedItem must be set, since every rule reads its flags. On success it
        /// hands off to the navigation step without waiting for it.
        /// </summary>
        private async Task SaveDetails()
        {
            try
            {
                if (App.IsSessionOut) return;
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }

                string Error = "";
                // Day-first, slash-separated dates with one- or two-digit day and month and a two-
                // or four-digit year, parsed with the invariant culture. For example, 5/3/2021
                // matches d/M/yyyy and means 5 March 2021.
                string[] formats = {"dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy",
                            "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy"};

                // Only the value 1 makes the number mandatory, and text made only of whitespace
                // counts as empty.
                if (DocumentTypeSelectedItem.DocRequiresNumber.HasValue && DocumentTypeSelectedItem.DocRequiresNumber.Value == 1 && string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.DocumentNumber, SeafarerResources.ValidDocNumber, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // Checks the selected country object; the DocumentCountry text plays no part in
                // this rule.
                if (DocumentTypeSelectedItem.DocRequiresCountry && CountriesSelectedItem == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Country, SeafarerResources.PleaseSelectCountry, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DocumentTypeSelectedItem.DocRequiresIssueDates)
                {
                    // The issue date must parse and be no later than today. The parsed value is
                    // written back in canonical form, so 5/3/2021 becomes 05/03/2021 in the field.
                    if (!string.IsNullOrWhiteSpace(IssuedDate) &&
                                         DateTime.TryParseExact(IssuedDate, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewNextDate)
                                         && NewNextDate <= DateTime.Today)
                    {
                        IssuedDate = NewNextDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Error = SeafarerResources.ValidIssueDate;
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidIssueDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }
                else
                {
                    // When no issue date is required, the fixed value 01/01/0001
                    // (DateTime.MinValue) is sent instead of whatever was typed.
                    IssuedDate = DateTime.MinValue.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                if (DocumentTypeSelectedItem.DocRequiresExpiry)
                {
                    // Expiry must be strictly after today, so a document expiring today is
                    // rejected.
                    if (!string.IsNullOrWhiteSpace(ExpiryDate) && DateTime.TryParseExact(ExpiryDate, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewExpiryDate) && NewExpiryDate > DateTime.Today && DocumentTypeSelectedItem.DocRequiresExpiry)
                    {
                        ExpiryDate = NewExpiryDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Error = SeafarerResources.ValidExpiryDate;
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidExpiryDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }
                else
                {
                    ExpiryDate = DateTime.MinValue.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                // Place and issuer are required only when their flags say so; blank or
                // whitespace-only text fails.
                if (DocumentTypeSelectedItem.DocRequiresPlace && string.IsNullOrWhiteSpace(IssuedPlace))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.IssuePlace, SeafarerResources.ValidIssuedPlace, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DocumentTypeSelectedItem.DocRequiresIssuedBy && string.IsNullOrWhiteSpace(IssuedBy))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.IssuedBy, SeafarerResources.ValidIssuedBy, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // If IsEntryTextValid returns true for any of the three texts, the
                // special-character message is shown and saving stops.
                if (IsEntryTextValid(DocumentNumber) || IsEntryTextValid(IssuedPlace) || IsEntryTextValid(IssuedBy))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // Busy stays true after this method returns, keeping the submit commands disabled
                // until the navigation step clears it.
                Busy = true;
                _docGuidlinesPopup_Disappearing();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Applies the same general rules as SaveDetails except the issue date, which is neither
        /// validated nor replaced here, then adds the vaccine rules.
        /// </summary>
        private async Task SaveVaccineDetails()
        {
            try
            {
                if (App.IsSessionOut) return;
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }

                string Error = "";
                string[] formats = {"dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy",
                            "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy"};

                if (DocumentTypeSelectedItem.DocRequiresNumber.HasValue && DocumentTypeSelectedItem.DocRequiresNumber.Value == 1 && string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.DocumentNumber, SeafarerResources.ValidDocNumber, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DocumentTypeSelectedItem.DocRequiresCountry && CountriesSelectedItem == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Country, SeafarerResources.PleaseSelectCountry, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DocumentTypeSelectedItem.DocRequiresExpiry)
                {
                    if (!string.IsNullOrWhiteSpace(ExpiryDate) && DateTime.TryParseExact(ExpiryDate, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewExpiryDate) && NewExpiryDate > DateTime.Today && DocumentTypeSelectedItem.DocRequiresExpiry)
                    {
                        ExpiryDate = NewExpiryDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Error = SeafarerResources.ValidExpiryDate;
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidExpiryDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }
                else
                {
                    // Same 01/01/0001 value as in SaveDetails when expiry is not required.
                    ExpiryDate = DateTime.MinValue.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                if (DocumentTypeSelectedItem.DocRequiresPlace && string.IsNullOrWhiteSpace(IssuedPlace))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.IssuePlace, SeafarerResources.ValidIssuedPlace, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (DocumentTypeSelectedItem.DocRequiresIssuedBy && string.IsNullOrWhiteSpace(IssuedBy))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.IssuedBy, SeafarerResources.ValidIssuedBy, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                if (IsEntryTextValid(DocumentNumber) || IsEntryTextValid(IssuedPlace) || IsEntryTextValid(IssuedBy))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // Provider is checked before type, and each branch stops at the first missing or
                // inconsistent vaccine value.
                if (SelectedVaccineProvider == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineProvider, SeafarerResources.ValidVaccineProvider, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                else if (SelectedVaccineType == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync("Vaccine Type", "Please select Vaccine Type", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                else if (SelectedVaccineProvider.RequiredDoses > 1 && SelectedVaccineType.Description.ToLower().Contains("first") && string.IsNullOrWhiteSpace(VaccineDate))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineDate, "Enter first vaccine dose date", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                else if (string.IsNullOrWhiteSpace(VaccineCompletedOn))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, SeafarerResources.ValidVaccineCompletedDate, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                else if (VaccineDate != null && VaccineCompletedOn.ToDateTime() <= VaccineDate.ToDateTime())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, "Vaccine completion Date should be greater then first dose Date", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                // As in SaveDetails, Busy stays true until the navigation step finishes.
                Busy = true;
                _docGuidlinesPopup_Disappearing();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }



        /// <summary>
        /// Declared async but awaits nothing, so it completes synchronously. The null checks come
        /// before Description and RequiredDoses are read.
        /// </summary>
        private async Task SetFirstVaccineDateField()
        {
            if (SelectedVaccineType != null && SelectedVaccineType.Description.ToLower().Contains("first") && SelectedVaccineProvider != null && SelectedVaccineProvider.RequiredDoses > 1)
            {
                ShowFirstVaccineDateField = true;
            }
            else
            {
                ShowFirstVaccineDateField = false;
            }
        }

        /// <summary>
        /// async void, so callers continue at once, and Busy is cleared at the end whether
        /// navigation succeeds or fails. Each string key here must match what the target page
        /// reads.
        /// </summary>
        private async void _docGuidlinesPopup_Disappearing()
        {
            try
            {
                var param = new NavigationParameters()
                {
                    {"DocType", this.DocumentTypeSelectedItem},
                    {"DocNumber", this.DocumentNumber},
                    {"DocCountry",this.CountriesSelectedItem },
                    {"IssuedDate", this.IssuedDate},
                    {"ExpiryDate", this.ExpiryDate},
                    {"IssuedPlace",this.IssuedPlace},
                    {"IssuedBy",this.IssuedBy},
                    {"Guidlines",this.DocumentTypeSelectedItem.DocGuidelines},
                    {"PageName",this.PageName},
                    {"TaskDetail", this.SelectedItem },
                    {NavigationParams.OnCompletePage, _onCompletePage },
                    {NavigationParams.OnCompletePageParameters, _onCompletePageParameters }
                };

                // Vaccine values are added only when a provider is selected.
                // GetDocumentDetailsAsync clears the provider for non-COVID types, so they do not
                // carry these entries.
                if (SelectedVaccineProvider != null)
                {
                    param.Add("IsCovidVaccine", true);
                    param.Add("SelectedVaccineProvider", this.SelectedVaccineProvider);
                    param.Add("SelectedVaccineType", this.SelectedVaccineType);
                    param.Add("VaccineDate", this.VaccineDate);
                    param.Add("VaccineCompletedOn", this.VaccineCompletedOn);
                }

                // A relative page name, so the upload page is pushed on top of this one.
                await Navigation.NavigateAsync("ExpiringCertsUploadPage", param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(this.GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        #endregion Public & Protected functions
    }
}
