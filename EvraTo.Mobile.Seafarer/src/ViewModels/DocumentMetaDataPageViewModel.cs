/*
 * Backs a page where the user picks a document type, fills in its metadata and, for COVID vaccine
 * types, dose details, attaches images or one PDF, and submits the document. On a first navigation
 * it loads document types and countries (local cache first, then the API when the cache is empty,
 * and for types also when a refresh flag is true) and the crew's upload nationality, then
 * pre-selects the type and country. Selecting a type fetches its details, which clear the form and
 * decide which fields, buttons and vaccine lists appear. Attachments come back from the upload
 * page in navigation parameters and are kept in DocUploadList. Submitting runs SaveDetails'
 * checks, then SubmitAction merges images into an A4 PDF, writes a copy through the file
 * downloader and sends it by one of four routes, ending on the status page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.Windows.Documents.Extensibility;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Media;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;
using DocumentTypeResponses = EvraTo.Mobile.Seafarer.Models.DocumentTypeResponses;
using Size = Telerik.Documents.Primitives.Size;
using Thickness = Telerik.Documents.Primitives.Thickness;
using Task = System.Threading.Tasks.Task;
using TaskStatus = EvraTo.Mobile.Seafarer.ViewModels.TaskStatus;
using Unit = Telerik.Windows.Documents.Media.Unit;
using NavigationMode = Prism.Navigation.NavigationMode;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Members used here but not declared in this class come from SeafarerBaseViewModel: Busy,
    /// AllowNavigation, IsPopUpDisplayed, Status, Navigation, Exception, InvokeAsync,
    /// IsConnectionEnabled, IsDataConnectionEnabled, HtmlContent and IsHelpSelected among them.
    /// Most methods set Busy and AllowNavigation on entry and clear them in a finally block, so a
    /// method called from inside another clears them for its caller before the caller has finished.
    /// </summary>
    public class DocumentMetaDataPageViewModel : SeafarerBaseViewModel
    {
        private string _documentNumber;
        private string _documentCountry;
        private string _issuedPlace;
        /// <summary>
        /// Entry values are kept as strings so any text can be typed; SaveDetails and
        /// SaveVaccineDetails parse them and write them back in dd/MM/yyyy form before anything is
        /// sent.
        /// </summary>
        private string _issuedDate;
        private string _issuedBy;
        /// <summary>
        /// The task this page was opened for, from the "TaskDetail" parameter. Its Id is sent as
        /// TaskId and its RecipientId is used to complete the task when PageName is
        /// "TasksDetailsPage".
        /// </summary>
        private Tasks _selectedItem;
        private string _expiryDate;
        private string _vaccineDate;
        private VaccineProvider _selectedVaccineProvider;
        private VaccineType _selectedVaccineType;
        private string _vaccineCompletedOn;
        private string _pageName;
        /// <summary>
        /// Defaults to false and is forwarded unchanged to the status page.
        /// </summary>
        private bool _isFromProfile = false;
        private bool _isImageList = false;


        /// <summary>
        /// A local variable of the same name inside GetDocumentTypes shadows this field, so the
        /// field changes only through the DocumentTypes setter.
        /// </summary>
        private List<DocumentTypeResponses> _documentTypes;
        private UploadCrewDocumentResponse _uploadCrewDocumentResponse;
        private DocumentTypeResponses _selectedDocumentType;
        private DocumentDetailsResponse _documentDetailsResponse;
        private List<CountriesResponse> _countries;
        /// <summary>
        /// Receives a copy of each generated upload file through DownloadFile before SubmitAction
        /// sends anything.
        /// </summary>
        private IFileDownloader downloader;
        private List<VaccineProvider> _vaccineProvider;
        private List<VaccineType> _vaccineType;
        private CountriesResponse _countriesSelecteItem;
        private bool _showCountryLabel;
        private bool _isCMSpopupAvailable;
        /// <summary>
        /// Holds the last result of the task status update; MarkTaskComplete reads OperationSuccess
        /// and ErrorMessage from it after the call.
        /// </summary>
        private TaskStatusUpdateResponse status = null;
        /// <summary>
        /// Starts false and is set true only when MarkTaskComplete succeeds. Uploads from a task
        /// navigate to the status page only when it is true, and it is passed there as "Result".
        /// </summary>
        private bool _isOperationPerformed = false;

        private readonly ITaskService _taskService;
        private readonly IContentService _contentService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly IDocumentService _documentService;
        private readonly ICrewService _crewService;
        /// <summary>
        /// Each command is created on first access by ??= and the same instance is returned
        /// afterwards, so bindings and CanExecuteChanged subscriptions stay attached to one object.
        /// </summary>
        private DelegateCommand _submitCommand;
        private DelegateCommand _submitMissingAttachmentCommand;
        private DelegateCommand<DocumentUploadList> _deleteImageCommand;
        private DelegateCommand _addAttachmentCommand;
        private DelegateCommand _submitVaccineDetailCommand;
        private DelegateCommand _showVaccineDateFieldCommand;
        private DelegateCommand _documentHelpVideoTapCommand;
        private DelegateCommand _documentGuidancePopupCommand;
        /// <summary>
        /// Both picker flags start true; PreSelectedItemDocumentTypeAndPickerState sets them false
        /// when a task, a passed document or a missing scan fixes the type.
        /// </summary>
        private bool _isDocumentTypePickerVisible = true;
        /// <summary>
        /// The initializer gives a non-null list before the constructor assigns a fresh empty one
        /// through the property; several methods call Count on it without a null check, so it must
        /// not be set to null.
        /// </summary>
        private ObservableCollection<DocumentUploadList> _docUploadList = new ObservableCollection<DocumentUploadList>();
        private bool _isDocumentTypePickerEnable = true;
        /// <summary>
        /// A4 in device-independent pixels at 96 per inch: 210 by 297 mm is about 793.7 by 1122.5,
        /// and each 10 mm margin is about 37.8.
        /// </summary>
        public static readonly Size PageSize = new Size(Unit.MmToDip(210), Unit.MmToDip(297));
        /// <summary>
        /// A single-value Thickness puts 10 mm on all four sides; RemainingPageSize subtracts left
        /// plus right from the width and top plus bottom from the height, and SubmitAction
        /// translates its editor by Left and Top.
        /// </summary>
        public static readonly Thickness Margins = new Thickness(Unit.MmToDip(10));
        /// <summary>
        /// Printable area inside the margins, about 718.1 by 1046.9. Each image is scaled to fit
        /// it.
        /// </summary>
        public static readonly Size RemainingPageSize = new Size(PageSize.Width - Margins.Left - Margins.Right, PageSize.Height - Margins.Top - Margins.Bottom);

        #region Public properties

        /// <summary>
        /// ex, security, navigationService and eventAggregator go to the base class, and
        /// eventAggregator is also kept locally. Nothing is loaded here; loading waits for
        /// OnNavigatingTo.
        /// </summary>
        public DocumentMetaDataPageViewModel(ISecurityService security,
            IPageDialogService pageDialogService,
            IExceptionService ex,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
           IFileDownloader fileDownloader,
            ITaskService taskService,
            ISettingService setting,
            IAppSettings appSettings,
            IContentService contentService,
            ICrewService crewService,
            IDocumentService documentService
        )
            : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _crewService = crewService;
            _documentService = documentService;
            downloader = fileDownloader;
            _taskService = taskService;
            _contentService = contentService;
            // Assigning through the property raises a change notification; the collection is empty
            // until the upload page returns attachments.
            DocUploadList = new ObservableCollection<DocumentUploadList>();
        }

        /// <summary>
        /// Optional unless the type's DocRequiresNumber is 1. SaveDetails refuses a non-empty value
        /// shorter than three characters, and the upload requests send it as typed.
        /// </summary>
        public string DocumentNumber
        {
            get { return _documentNumber; }
            set { SetProperty(ref _documentNumber, value); }
        }

        public string DocumentCountry
        {
            get { return _documentCountry; }
            set { SetProperty(ref _documentCountry, value); }
        }

        public string IssuedPlace
        {
            get { return _issuedPlace; }
            set { SetProperty(ref _issuedPlace, value); }
        }

        /// <summary>
        /// Holds text as typed until SaveDetails validates it and stores a normalised dd/MM/yyyy
        /// string, which the upload paths convert with ToDateTime.
        /// </summary>
        public string IssuedDate
        {
            get { return _issuedDate; }
            set { SetProperty(ref _issuedDate, value); }
        }

        /// <summary>
        /// Compared with today only in SaveDetails; an expiry is sent only when the type has
        /// DocRequiresExpiry.
        /// </summary>
        public string ExpiryDate
        {
            get { return _expiryDate; }
            set { SetProperty(ref _expiryDate, value); }
        }

        /// <summary>
        /// First vaccine dose date; validated and sent only for a multi-dose provider combined with
        /// a vaccine type whose description contains "first".
        /// </summary>
        public string VaccineDate
        {
            get { return _vaccineDate; }
            set { SetProperty(ref _vaccineDate, value); }
        }

        /// <summary>
        /// Vaccine completion date, required for every COVID vaccine type; UploadCovidVaccineDoc
        /// also uses it as the issue date.
        /// </summary>
        public string VaccineCompletedOn
        {
            get { return _vaccineCompletedOn; }
            set { SetProperty(ref _vaccineCompletedOn, value); }
        }

        /// <summary>
        /// RequiredDoses on the provider decides, together with the type description, whether a
        /// first-dose date is asked for; its Id must parse as an integer when the COVID document is
        /// uploaded.
        /// </summary>
        public VaccineProvider SelectedVaccineProvider
        {
            get { return _selectedVaccineProvider; }
            set { SetProperty(ref _selectedVaccineProvider, value); }
        }

        /// <summary>
        /// Its Description is lower-cased and searched for "first"; its Identifier must parse as an
        /// integer when the COVID document is uploaded.
        /// </summary>
        public VaccineType SelectedVaccineType
        {
            get { return _selectedVaccineType; }
            set { SetProperty(ref _selectedVaccineType, value); }
        }

        /// <summary>
        /// Sent only when the type has DocRequiresIssuedBy; SaveDetails also refuses it when
        /// IsEntryTextValid flags its text.
        /// </summary>
        public string IssuedBy
        {
            get { return _issuedBy; }
            set { SetProperty(ref _issuedBy, value); }
        }

        public Tasks SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }


        /// <summary>
        /// Searched by Id to pre-select a type. OnNavigatingTo loads it only when the
        /// "DocumentListCacheRefresh" application property exists; without it, every lookup in the
        /// pre-selection yields null.
        /// </summary>
        public List<DocumentTypeResponses> DocumentTypes
        {
            get { return _documentTypes; }
            set { SetProperty(ref _documentTypes, value); }
        }

        /// <summary>
        /// A change to a type with an Id fetches its details on the main thread without waiting. A
        /// null selection, or one without an Id, clears the details and hides Save.
        /// </summary>
        public DocumentTypeResponses SelectedDocumentType
        {
            get
            {
                return _selectedDocumentType;
            }
            set
            {
                // SetProperty returns false when the new value equals the current one, so picking
                // the same type again neither refetches the details nor clears the form.
                if (SetProperty(ref _selectedDocumentType, value))
                {
                    if (value.IsNotNull() && !string.IsNullOrEmpty(value.Id))
                    {
                        // The fetch is queued and not awaited, so the setter returns at once and
                        // callers such as PreSelectedItemDocumentTypeAndPickerState continue
                        // before the details arrive. Errors inside are handled by
                        // GetDocumentDetailsAsync's own catch.
                        Device.BeginInvokeOnMainThread(async () => await GetDocumentDetailsAsync(value.Id));
                    }
                    else
                    {
                        // Clearing the details through their setter also hides the form through
                        // IsVisible.
                        DocumentTypeSelectedItem = null;
                        ShowSaveButton = false;
                    }
                }
            }
        }

        /// <summary>
        /// Set only by UploadDocWithoutScan, with the raw response, null included.
        /// </summary>
        public UploadCrewDocumentResponse UploadCrewDocumentResponse
        {
            get { return _uploadCrewDocumentResponse; }
            set { SetProperty(ref _uploadCrewDocumentResponse, value); }
        }

        /// <summary>
        /// Set from the MissingScan parameter. When it is non-null and the type is not a COVID
        /// vaccine type, SubmitAction attaches the file to its CrewDocumentId instead of creating a
        /// document; when its IsMissingScan is true, the type picker is locked and only the
        /// attachment action is shown.
        /// </summary>
        public MyDocuments DocumentToUpload { get; private set; }
        /// <summary>
        /// Any non-null details clear the entered fields, so switching type starts from an empty
        /// form.
        /// </summary>
        public DocumentDetailsResponse DocumentTypeSelectedItem
        {
            get
            {
                return _documentDetailsResponse;
            }
            set
            {
                // The SetProperty result is ignored here, so assigning details again, even equal
                // ones, still resets the fields below.
                SetProperty(ref _documentDetailsResponse, value);
                if (value != null)
                {
                    // The reset runs synchronously inside the setter, so by the time
                    // GetDocumentDetailsAsync continues after its assignment the fields are
                    // already cleared.
                    GetDocumentDetails();
                }
                else
                {
                    // Null details hide the form; GetDocumentDetailsAsync shows it again after a
                    // later fetch.
                    IsVisible = false;
                }

            }
        }

        /// <summary>
        /// Reordered in place by GetCountries so that seven ids lead the list before it is assigned
        /// here.
        /// </summary>
        public List<CountriesResponse> Countries
        {
            get { return _countries; }
            set { SetProperty(ref _countries, value); }
        }
        public List<VaccineProvider> VaccineProvider
        {
            get { return _vaccineProvider; }
            set { SetProperty(ref _vaccineProvider, value); }
        }
        public List<VaccineType> VaccineType
        {
            get { return _vaccineType; }
            set { SetProperty(ref _vaccineType, value); }
        }

        /// <summary>
        /// Its Id is sent as CountryId for types with DocRequiresCountry, and its Description must
        /// be non-null for SaveDetails to accept it.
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


        /// <summary>
        /// Set true by GetCountries only when a country is already selected at the moment the list
        /// is assigned.
        /// </summary>
        public bool ShowCountryLabel
        {
            get { return _showCountryLabel; }
            set { SetProperty(ref _showCountryLabel, value); }
        }

        /// <summary>
        /// Reset to false on every navigation and set from HasCMSGuidance after details load;
        /// GetDocumentHelpAsync checks HasCMSGuidance again before fetching guidance.
        /// </summary>
        public bool IsCMSpopupAvailable
        {
            get { return _isCMSpopupAvailable; }
            set { SetProperty(ref _isCMSpopupAvailable, value); }
        }
        private bool _isvisible;
        /// <summary>
        /// Shows the metadata form: true once details have been fetched, false when they are
        /// cleared.
        /// </summary>
        public bool IsVisible
        {
            get { return _isvisible; }
            set { SetProperty(ref _isvisible, value); }
        }
        private bool _isVaccineVisible;
        /// <summary>
        /// Turned on only for COVID vaccine types, after providers and types have been fetched.
        /// </summary>
        public bool IsVaccineVisible
        {
            get { return _isVaccineVisible; }
            set { SetProperty(ref _isVaccineVisible, value); }
        }

        /// <summary>
        /// True after details load for a normal upload and false for a missing scan, where
        /// IsMissingAttachmentVisible takes its place.
        /// </summary>
        private bool _showSaveButton;
        public bool ShowSaveButton
        {
            get { return _showSaveButton; }
            set { SetProperty(ref _showSaveButton, value); }
        }

        /// <summary>
        /// Runs the full validation in SaveDetails before any upload. ObservesProperty raises
        /// CanExecuteChanged whenever Busy changes, so the command is disabled while work is in
        /// progress.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ??= new DelegateCommand(async () => await SaveDetails(), () => !Busy).ObservesProperty(() => Busy);

        /// <summary>
        /// Calls SubmitAction directly, skipping SaveDetails' field checks, so only connectivity
        /// and the attachment cap are checked before the upload.
        /// </summary>
        public DelegateCommand SubmitMissingAttachmentCommand => _submitMissingAttachmentCommand ??= new DelegateCommand(async () => await SubmitAction(), () => !Busy).ObservesProperty(() => Busy);

        /// <summary>
        /// Opens the attachment page unless a lone PDF is already attached.
        /// </summary>
        public DelegateCommand AddAttachmentCommand => _addAttachmentCommand ??= new DelegateCommand(async () => await AddAttachment(), () => !Busy).ObservesProperty(() => Busy);

        /// <summary>
        /// Runs only the vaccine checks; the bool result is discarded, so it can show alerts but
        /// uploads nothing.
        /// </summary>
        public DelegateCommand SubmitVaccineDetailCommand => _submitVaccineDetailCommand ??= new DelegateCommand(async () => await SaveVaccineDetails(), () => !Busy).ObservesProperty(() => Busy);

        /// <summary>
        /// The setters of SelectedVaccineType and SelectedVaccineProvider do not call this, so the
        /// first-dose field updates only when this command runs.
        /// </summary>
        public DelegateCommand ShowVaccineDateFieldCommand => _showVaccineDateFieldCommand ??= new DelegateCommand(async () => await SetFirstVaccineDateField(), () => !Busy).ObservesProperty(() => Busy);

        /// <summary>
        /// Has no can-execute check, so attachments can be removed even while Busy is set. Each
        /// DocumentUploadList built in OnNavigatingTo holds this same command in DeleteImage.
        /// </summary>
        public DelegateCommand<DocumentUploadList> DeleteImageCommand => _deleteImageCommand ??= new DelegateCommand<DocumentUploadList>(DeleteImageAction);

        /// <summary>
        /// Opens the global upload help URL from the global settings in the browser.
        /// </summary>
        public DelegateCommand DocumentHelpVideoTapCommand => _documentHelpVideoTapCommand ??= new DelegateCommand(async () => { await GetDocumentHelpAsync(); }, () => !Busy);

        /// <summary>
        /// Fetches and shows the selected type's CMS guidance inside the page.
        /// </summary>
        public DelegateCommand DocumentGuidancePopupCommand => _documentGuidancePopupCommand ??= new DelegateCommand(async () => { await GetDocumentHelpAsync(true); }, () => !Busy);

        private bool _isMissingAttachmentVisible;
        public bool IsMissingAttachmentVisible
        {
            get => _isMissingAttachmentVisible;
            set
            {
                _ = SetProperty(ref _isMissingAttachmentVisible, value);
            }
        }
        /// <summary>
        /// Reset to false whenever a COVID type's details load, and set by
        /// SetFirstVaccineDateField.
        /// </summary>
        private bool _showFirstVaccineDateField;

        public bool ShowFirstVaccineDateField
        {
            get { return _showFirstVaccineDateField; }
            set { SetProperty(ref _showFirstVaccineDateField, value); }
        }

        private DocGuidlinesPopUp _docGuidlinesPopup;
        private CrewDocumentUploadNationalityResponse _crewDocumentUploadNationality;
        /// <summary>
        /// The completion target and its parameters are taken on the first navigation and passed
        /// unchanged to both the upload page and the status page.
        /// </summary>
        private NavigationParameters _onCompletePageParameters;
        private string _onCompletePage;
        private bool _showDocNumber;
        private bool _showDocNumberAstrik;
        /// <summary>
        /// Reset to false on each navigation and set true after CMS guidance is fetched.
        /// </summary>
        private bool _showDocumentCmsGuidance;
        public bool ShowDocNumber
        {
            get => _showDocNumber;
            set => SetProperty(ref _showDocNumber, value);
        }

        public bool ShowDocNumberAstrik
        {
            get => _showDocNumberAstrik;
            set => SetProperty(ref _showDocNumberAstrik, value);
        }

        public bool ShowDocumentCmsGuidance
        {
            get => _showDocumentCmsGuidance;
            set => SetProperty(ref _showDocumentCmsGuidance, value);
        }

        /// <summary>
        /// The value "TasksDetailsPage" makes every upload path send TaskId and mark the task
        /// complete; without a "PageName" parameter it defaults to "DocumentMetaDataPage".
        /// </summary>
        public string PageName
        {
            get => _pageName;
            set => SetProperty(ref _pageName, value);
        }

        /// <summary>
        /// Read from the navigation parameters on a first navigation and forwarded to the status
        /// page unchanged.
        /// </summary>
        public bool IsFromProfile
        {
            get => _isFromProfile;
            set => SetProperty(ref _isFromProfile, value);
        }

        /// <summary>
        /// False only for a single PDF attachment; recomputed each time attachments are received.
        /// </summary>
        public bool IsImageList
        {
            get => _isImageList;
            set => SetProperty(ref _isImageList, value);
        }

        /// <summary>
        /// Its Country is compared with country Ids to pre-select the issuing country when no
        /// passed document supplies one.
        /// </summary>
        public CrewDocumentUploadNationalityResponse CrewDocumentUploadNationality
        {
            get => _crewDocumentUploadNationality;
            set => SetProperty(ref _crewDocumentUploadNationality, value);
        }

        public bool IsDocumentTypePickerVisible
        {
            get => _isDocumentTypePickerVisible;
            set => SetProperty(ref _isDocumentTypePickerVisible, value);
        }

        /// <summary>
        /// Replaced wholesale when the upload page returns attachments and shrunk by
        /// DeleteImageAction; AddAttachment sends it back out, and SubmitAction reads its count,
        /// paths and bytes.
        /// </summary>
        public ObservableCollection<DocumentUploadList> DocUploadList
        {
            get => _docUploadList;
            set => SetProperty(ref _docUploadList, value);
        }

        public bool IsDocumentTypePickerEnable
        {
            get => _isDocumentTypePickerEnable;
            set => SetProperty(ref _isDocumentTypePickerEnable, value);
        }

        /// <summary>
        /// The document passed in. Only DocID, used as a type id, and CountryIssue, used as a
        /// country id, are read from it here.
        /// </summary>
        public MyDocuments SelectedDocumentItem { get; set; }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Setup runs only on a first (New) navigation. Attachments in "ByteImage" are read on
        /// every navigation, so coming back from the upload page replaces the list.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // These keys are passed to SetSelectedLanguageByKey on every navigation, before the
            // offline early return below.
            List<string> keys = new List<string>()
            {
                "DocumentUpload", "UploadInstructions", "DocumentGuidance", "SearchForDocuments", "DocumentNumber",
                "Country", "EnterYourCountryName", "IssueDate", "ExpiryDate", "IssuePlace", "IssuedBy",
                "EnterDocumentIssuedBy", "VaccineType", "SelectVaccineType", "VaccineProvider", "SelectVaccineProvider",
                "FirstVaccineDoseDate", "VaccineCompletionDate", "AddAttachments", "Save"
            };
            SetSelectedLanguageByKey(keys);
            // Both guidance flags are reset on every navigation, including a return from the
            // upload page, so guidance must be reopened after coming back.
            ShowDocumentCmsGuidance = false;
            IsCMSpopupAvailable = false;
            // Offline, a first navigation keeps its localised labels but loads no types, countries
            // or details. Coming back offline still reads the attachments below.
            if (!IsConnectionEnabled && parameters.GetNavigationMode() == NavigationMode.New) return;

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // A missing key leaves the field as it was; on a fresh view model it stays null
                // and the status page later receives null.
                if (parameters.ContainsKey(NavigationParams.OnCompletePage))
                    _onCompletePage = parameters.GetValue<string>(NavigationParams.OnCompletePage);
                if (parameters.ContainsKey(NavigationParams.OnCompletePageParameters))
                    _onCompletePageParameters = parameters.GetValue<NavigationParameters>(NavigationParams.OnCompletePageParameters);
                // PageName decides the task branch of every upload path, so a page opened without
                // it is treated as not coming from a task.
                if (parameters.ContainsKey("PageName"))
                    PageName = parameters.GetValue<string>("PageName");
                else
                    PageName = "DocumentMetaDataPage";
                if (parameters.ContainsKey("TaskDetail"))
                    SelectedItem = parameters.GetValue<Tasks>("TaskDetail");
                if (parameters.ContainsKey("Document"))
                {
                    SelectedDocumentItem = parameters.GetValue<MyDocuments>("Document");
                }
                // An "Id" parameter replaces any "Document" passed at the same time, keeping only
                // the document type id.
                if (parameters.ContainsKey("Id"))
                {
                    SelectedDocumentItem = new MyDocuments() { DocID = parameters.GetValue<string>("Id") };
                }
                if (parameters.ContainsKey("IsFromProfile"))
                {
                    IsFromProfile = parameters.GetValue<bool>("IsFromProfile");
                }
                else
                {
                    IsFromProfile = false;
                }
                if (parameters.ContainsKey(NavigationParams.MissingScan))
                {
                    // The MissingScan document is kept as DocumentToUpload;
                    // PreSelectedItemDocumentTypeAndPickerState reads it to lock the type.
                    DocumentToUpload = parameters.GetValue<MyDocuments>(NavigationParams.MissingScan);
                }

                // Document types load only when this application property exists. Its value
                // decides whether the cached list is skipped and the API is called.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("DocumentListCacheRefresh"))
                {
                    // The stored value must be a bool, because the cast is an unboxing; true makes
                    // GetDocumentTypes skip the cache and call the API.
                    bool DocumentListCacheRefresh = (bool)Xamarin.Forms.Application.Current.Properties["DocumentListCacheRefresh"];
                    await GetDocumentTypes(DocumentListCacheRefresh);
                }
                // The order matters: the nationality must be loaded before the type is
                // pre-selected and the country pre-filled, since both read it.
                await GetCountries(false);
                await GetCrewDocumentUploadNationalityAsync();
                await PreSelectedItemDocumentTypeAndPickerState();
                PrePopulateCountryBasedOnCrewNationality();
                // The details fetch queued by the type pre-selection may still run after this line
                // and, for a COVID vaccine type, set this back to true.
                IsVaccineVisible = false;
            }

            // Attachments are read in every navigation mode, so returning from the upload page
            // with a "ByteImage" list refreshes DocUploadList even when offline.
            try
            {
                if (parameters != null)
                {
                    // A value that is not an ObservableCollection<MediaModel> becomes null through
                    // 'as' and the block is skipped; anything thrown inside this try is swallowed
                    // by the empty catch.
                    ObservableCollection<MediaModel> param = parameters["ByteImage"] as ObservableCollection<MediaModel>;
                    if (param != null)
                    {
                        ObservableCollection<DocumentUploadList> doclist = new ObservableCollection<DocumentUploadList>();
                        foreach (MediaModel file in param)
                        {
                            DocumentUploadList doc = new DocumentUploadList();
                            doc.DocumentName = file.FileName;
                            doc.FilePath = file.FilePath;
                            doc.ImageBytes = file.ImageBytes;
                            // Each item carries the shared DeleteImageCommand so its own delete
                            // control can remove it from DocUploadList.
                            doc.DeleteImage = DeleteImageCommand;
                            // The lambda opens a new MemoryStream over the same bytes each time
                            // the image source is read, so the picture can be loaded more than
                            // once; foreach gives each iteration its own file variable, so each
                            // lambda keeps its own bytes.
                            doc.DocImageSource = ImageSource.FromStream(() => new MemoryStream(file.ImageBytes));
                            doc.FileImageSource = file.FileSource;
                            doc.IsFromScanbot = file.IsFromScanbot;
                            doclist.Add(doc);
                        }
                        // A non-empty incoming list replaces the current one entirely; an empty
                        // one leaves it unchanged.
                        if (doclist != null && doclist.Count > 0)
                        {
                            if (DocUploadList != null && DocUploadList.Count > 0)
                            {
                                DocUploadList = new ObservableCollection<DocumentUploadList>();
                            }
                            // Replacing the collection rather than adding to it means the returned
                            // list must already include earlier attachments; AddAttachment passes
                            // them out as "ImageCollection".
                            DocUploadList = doclist;
                        }
                        // A single PDF attachment is shown as a file rather than an image list.
                        // Any other mix counts as images.
                        if (DocUploadList != null && DocUploadList.Count < 2 && DocUploadList.FirstOrDefault()?.FilePath != null
                            && Path.GetExtension(DocUploadList.FirstOrDefault()?.FilePath)?.ToLower() == ".pdf")
                        {
                            // Example: one item at "scan.PDF" lowers to ".pdf", so IsImageList is
                            // false; one JPEG, or two PDFs, give true.
                            IsImageList = false;
                        }
                        else
                        {
                            IsImageList = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private helpers
        /// <summary>
        /// The document type of an assigned task wins over the document passed in. A missing scan
        /// overrides both and locks the picker.
        /// </summary>
        private async Task PreSelectedItemDocumentTypeAndPickerState()
        {
            // Stays empty when neither a task's outcome document nor a passed document names a
            // type; then, without a missing scan, nothing is pre-selected and the picker stays
            // usable.
            string selectedItemDocumentTypeId = string.Empty;
            if (SelectedItem.IsNotNull() && SelectedItem.OutcomeDocumentData.IsNotNull() && SelectedItem.OutcomeDocumentData.DocumentTypeId.IsNotNullOrWhiteSpace())
            {
                selectedItemDocumentTypeId = SelectedItem?.OutcomeDocumentData?.DocumentTypeId;
            }
            else if (SelectedDocumentItem != null && SelectedDocumentItem.DocID.IsNotNullOrWhiteSpace())
            {
                selectedItemDocumentTypeId = SelectedDocumentItem.DocID;
            }

            if (DocumentToUpload != null && DocumentToUpload.IsMissingScan)
            {
                // With no loaded type matching the missing scan's DocID, this yields null; the
                // setter then clears the details and hides Save, and no fetch by id follows here.
                SelectedDocumentType = DocumentTypes?.Where(docType => docType.Id == DocumentToUpload.DocID)?.FirstOrDefault();
                // Locking and hiding the picker keeps the missing scan attached to the type it was
                // reported for.
                IsDocumentTypePickerEnable = false;
                IsDocumentTypePickerVisible = false;
            }
            else if (!string.IsNullOrWhiteSpace(selectedItemDocumentTypeId))
            {
                SelectedDocumentType = DocumentTypes?.Where(docType => docType.Id == selectedItemDocumentTypeId)?.FirstOrDefault();
                // The type may be missing from the cached list. Its details are then fetched
                // directly, because the SelectedDocumentType setter only triggers that fetch for a
                // non-null value.
                if (SelectedDocumentType.IsNull())
                {
                    IsDocumentTypePickerVisible = false;
                    await GetDocumentDetailsAsync(selectedItemDocumentTypeId);
                }
                // The picker is locked whether or not the type was found in the list, since the
                // task or document fixes the type.
                IsDocumentTypePickerEnable = false;
                IsDocumentTypePickerVisible = false;
            }
        }

        /// <summary>
        /// The issuing country of an existing document wins. Otherwise the crew's upload
        /// nationality is used. With no match, the selection becomes null.
        /// </summary>
        private void PrePopulateCountryBasedOnCrewNationality()
        {
            if (SelectedDocumentItem != null && !string.IsNullOrWhiteSpace(SelectedDocumentItem.CountryIssue))
            {
                // A null Countries list gives null here, and a list without that Id also gives
                // null, clearing any earlier choice.
                CountriesSelectedItem = Countries?.Where(country => country.Id == SelectedDocumentItem?.CountryIssue).FirstOrDefault();
            }
            else
            {
                // When the nationality did not load, the comparison is against null and matches
                // only a country whose Id is null, so normally no country is selected.
                CountriesSelectedItem = Countries?.Where(country => country.Id == CrewDocumentUploadNationality?.Country).FirstOrDefault();
            }
        }

        /// <summary>
        /// The local cache is tried first unless fetchFromApi is true. An empty cache falls back to
        /// the API when online, and only a non-null API result is written back.
        /// </summary>
        public async Task GetDocumentTypes(bool fetchFromApi = false)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                // This local shadows the _documentTypes field, so the field changes only through
                // the DocumentTypes assignment at the end.
                List<DocumentTypeResponses> _documentTypes = null;

                if (!fetchFromApi)
                {
                    // With fetchFromApi true this read is skipped, so the API is called whenever
                    // the device is online.
                    _documentTypes = await _settingService.GetDocumentTypes();
                }

                if (_documentTypes == null || !_documentTypes.Any())
                {
                    // Offline with an empty cache, DocumentTypes keeps its previous value; the
                    // finally block still clears Busy and re-enables navigation.
                    if (!IsConnectionEnabled) return;

                    // The callback copies the result into the local; if it is not invoked, the
                    // local stays null and nothing is cached.
                    await InvokeAsync<List<DocumentTypeResponses>>(() => _documentService.GetDocumentTypes(), (List<DocumentTypeResponses> res) =>
                    {
                        _documentTypes = res;
                    }, null, true, false);

                    // An empty list from the API is still written, and a later cache read finds it
                    // empty and goes to the API again.
                    if (_documentTypes != null) await _settingService.SaveDocumentTypes(_documentTypes);
                }

                // DocumentTypes becomes null here when the API returned null.
                DocumentTypes = _documentTypes;
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised before the error report and lowered after it; the
                // same bracket surrounds every alert in this class.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                AllowNavigation = true;
                Busy = false;
                // Status is cleared in every outcome, including the offline early return.
                Status = "";
            }
        }

        /// <summary>
        /// Fetches the crew's upload nationality with no cache and no connectivity check of its
        /// own. The result's Country feeds PrePopulateCountryBasedOnCrewNationality, and
        /// OnNavigatingTo awaits this before the pre-selection so the default country is available.
        /// </summary>
        public async Task GetCrewDocumentUploadNationalityAsync()
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                await InvokeAsync<CrewDocumentUploadNationalityResponse>(() => _crewService.GetCrewDocumentUploadNationality(GetCurrentCancellationToken()), (CrewDocumentUploadNationalityResponse result) =>
                {
                    CrewDocumentUploadNationality = result;
                }, null, true, false);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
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
        /// After the details arrive, visibility is set. A missing scan shows only the attachment
        /// action. Otherwise the Save button is shown.
        /// </summary>
        public async Task GetDocumentDetailsAsync(string documentTypeId)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                // Assigning the result runs the DocumentTypeSelectedItem setter, which resets the
                // form through GetDocumentDetails; that method's finally clears Busy and
                // AllowNavigation while this method is still running.
                await InvokeAsync<DocumentDetailsResponse>(() => _documentService.GetDocumentDetails(GetCurrentCancellationToken(), documentTypeId), (DocumentDetailsResponse result) =>
                {
                    DocumentTypeSelectedItem = result;
                }, null, true, false);
                // The country is re-applied after the reset, so switching type replaces any
                // country the user picked with the document's or the nationality's default.
                PrePopulateCountryBasedOnCrewNationality();

                // Null details give false, hiding the guidance option.
                IsCMSpopupAvailable = (DocumentTypeSelectedItem != null && DocumentTypeSelectedItem.HasCMSGuidance) ? true : false;
                if (DocumentToUpload != null && DocumentToUpload.IsMissingScan)
                {
                    IsVisible = true;
                    IsMissingAttachmentVisible = true;
                    ShowSaveButton = false;
                }
                else
                {
                    IsMissingAttachmentVisible = false;
                    IsVisible = true;
                    ShowSaveButton = true;
                }
                // "&&" binds tighter than "||": a type counts as a COVID vaccine when its
                // lower-cased name holds both "covid" and "vaccine", or holds "vaccine -
                // covid-19". The same test appears in SaveDetails and SubmitAction and must stay
                // the same in all three.
                if (DocumentTypeSelectedItem.Name.ToLower().Contains("covid") && DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine") || DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine - covid-19"))
                {
                    // The first-dose field starts hidden for each vaccine type and is shown later
                    // by ShowVaccineDateFieldCommand.
                    ShowFirstVaccineDateField = false;
                    // Providers and types are fetched on each COVID type selection;
                    // GetVaccineProviderAndType's finally also clears Busy before this method's
                    // own finally runs.
                    await GetVaccineProviderAndType();
                    IsVaccineVisible = true;
                }
                else
                {
                    // Non-vaccine types clear the vaccine selections so no earlier provider or
                    // dates reach the parameters built in _docGuidlinesPopup_Disappearing, which
                    // adds vaccine data whenever a provider is set.
                    IsVaccineVisible = false;
                    SelectedVaccineProvider = null;
                    SelectedVaccineType = null;
                    VaccineDate = null;
                    VaccineCompletedOn = null;
                }

                // DocRequiresNumber: null or 0 hides the number field, 1 shows it as mandatory,
                // and any other value shows it as optional.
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
                Exception.Error(GetType().Name, ex);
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
        /// Follows the same cache-then-API pattern as GetDocumentTypes, then reorders the list.
        /// OnNavigatingTo calls it with false, so the API is used only when the cache is empty or
        /// missing.
        /// </summary>
        public async Task GetCountries(bool fetchFromApi = false)
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                List<CountriesResponse> _countries = null;

                if (!fetchFromApi)
                {
                    _countries = await _settingService.GetCountries();
                }
                if (_countries == null || !_countries.Any())
                {
                    // Offline with an empty cache, Countries keeps its previous value and no
                    // reordering happens.
                    if (!IsConnectionEnabled) return;

                    await InvokeAsync<List<CountriesResponse>>(() => _crewService.GetCountries(), (List<CountriesResponse> res) =>
                    {
                        _countries = res;
                    }, null, true, false);

                    // The reordering below runs only after the save has been awaited.
                    if (_countries != null) await _settingService.SaveCountries(_countries);
                }
                // Seven countries are moved to the top in this order. Each move uses a fixed
                // index, so the order holds only when all of them exist: if "LVA" is absent, "PHL"
                // lands at index 2, after one unrelated country.
                if (_countries != null && _countries.Any())
                {
                    SetCountryIndexBasedOnId(0, "IND", _countries);
                    SetCountryIndexBasedOnId(1, "LVA", _countries);
                    SetCountryIndexBasedOnId(2, "PHL", _countries);
                    SetCountryIndexBasedOnId(3, "POL", _countries);
                    SetCountryIndexBasedOnId(4, "RUS", _countries);
                    SetCountryIndexBasedOnId(5, "UKR", _countries);
                    SetCountryIndexBasedOnId(6, "USA", _countries);
                    // Assigned only for a non-empty list, so an empty API result leaves Countries
                    // unchanged.
                    Countries = _countries;
                    if (CountriesSelectedItem != null)
                    {
                        ShowCountryLabel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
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
        /// Loads vaccine providers and then vaccine types for the COVID fields. Offline it shows an
        /// alert instead and leaves both lists as they were; online, each list is replaced by
        /// whatever its callback receives.
        /// </summary>
        public async Task GetVaccineProviderAndType()
        {
            try
            {
                AllowNavigation = false;
                Busy = true;
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                }
                else
                {
                    // Types are requested only after the provider request has finished, one call
                    // at a time.
                    await InvokeAsync<List<VaccineProvider>>(() => _crewService.GetVaccineProvider(GetCurrentCancellationToken()), (List<VaccineProvider> result) =>
                    {
                        VaccineProvider = result;
                    }, null, true, false);

                    await InvokeAsync<List<VaccineType>>(() => _crewService.GetVaccineType(GetCurrentCancellationToken()), (List<VaccineType> result) =>
                    {
                        VaccineType = result;
                    }, null, true, false);
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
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
        /// Moves the first country with this Id to the given index. The list is changed in place,
        /// and a missing Id changes nothing.
        /// </summary>
        private static void SetCountryIndexBasedOnId(int index, string countryId, List<CountriesResponse> sourceCountries)
        {
            // Insert needs the target index to be at most the list count after removal; a shorter
            // list throws, and GetCountries' catch then skips the assignment to Countries.
            if (sourceCountries.Where(x => x.Id == countryId).Any())
            {
                // Example: for [A, IND, B], moving IND to index 0 finds index 1, removes it to
                // leave [A, B], then inserts to give [IND, A, B].
                int indexusa = sourceCountries.FindIndex(x => x.Id == countryId);
                var itemUsa = sourceCountries[indexusa];
                sourceCountries.RemoveAt(indexusa);
                sourceCountries.Insert(index, itemUsa);
            }
        }

        /// <summary>
        /// Resets every entry and vaccine field to empty. This runs from the
        /// DocumentTypeSelectedItem setter each time a type's details arrive.
        /// </summary>
        public void GetDocumentDetails()
        {
            // With the session out nothing is cleared, and the previous values stay on screen.
            if (App.IsSessionOut) return;
            try
            {
                AllowNavigation = false;
                Busy = true;
                DocumentNumber = string.Empty;
                // DocumentCountry is cleared but CountriesSelectedItem is not;
                // GetDocumentDetailsAsync re-applies the default country right after this.
                DocumentCountry = string.Empty;
                IssuedDate = string.Empty;
                ExpiryDate = string.Empty;
                IssuedBy = string.Empty;
                IssuedPlace = string.Empty;
                // Vaccine selections become null and the vaccine date strings become empty rather
                // than null.
                SelectedVaccineType = null;
                SelectedVaccineProvider = null;
                VaccineDate = string.Empty;
                VaccineCompletedOn = string.Empty;

            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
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
        /// Checks run in a fixed order and stop at the first failure, each with its own alert:
        /// document number, country, issue date, expiry date, place, issuer, special characters,
        /// vaccine details, attachments. Only after all of them does the upload start.
        /// </summary>
        private async Task SaveDetails()
        {
            try
            {
                // A session-out returns before Busy is set; the finally still runs and clears it.
                if (App.IsSessionOut) return;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return;
                }

                // Busy is raised only after the connectivity check, so SubmitCommand stays
                // disabled through validation and the upload.
                Busy = true;
                AllowNavigation = false;

                string Error = "";
                // Day-first formats only, with one- or two-digit day and month and a two- or
                // four-digit year. A month-first entry fails or reads as a different date.
                string[] formats = {"dd/MM/yyyy",
                            "dd/M/yyyy",
                            "d/M/yyyy",
                            "d/MM/yyyy",
                            "dd/MM/yy",
                            "dd/M/yy",
                            "d/M/yy",
                            "d/MM/yy"};

                // DocRequiresNumber equal to 1 makes the number mandatory. The length check below
                // applies to any non-empty number, whatever the type requires.
                if (DocumentTypeSelectedItem.DocRequiresNumber.HasValue && DocumentTypeSelectedItem.DocRequiresNumber.Value == 1 && string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.DocumentNumber, SeafarerResources.ValidDocNumber, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }


                // Example: "AB" is refused, while "   " counts as empty and skips this check; a
                // padded value such as " A " has length 3 and passes.
                if (!string.IsNullOrWhiteSpace(DocumentNumber) && DocumentNumber.Length < 3)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.DocumentNumber, "Document number should be between 3 to 30 characters", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // When a country is required, a selection without a Description counts as no
                // selection.
                if ((DocumentTypeSelectedItem.DocRequiresCountry && CountriesSelectedItem == null) || (DocumentTypeSelectedItem.DocRequiresCountry && CountriesSelectedItem.Description == null))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Country, SeafarerResources.PleaseSelectCountry, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if (DocumentTypeSelectedItem.DocRequiresIssueDates)
                {
                    // A required issue date must parse and be today or earlier. Success rewrites
                    // it to dd/MM/yyyy, the form that ToDateTime and the upload read later.
                    if (!string.IsNullOrWhiteSpace(IssuedDate) && DateTime.TryParseExact(IssuedDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewNextDate)
                       && NewNextDate <= DateTime.Today)
                    {
                        // Example: "7/1/2024" matches d/M/yyyy, reads as 7 January 2024 and is
                        // stored back as "07/01/2024"; "2024-01-07" matches no format and fails.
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
                    // When the type takes no issue date, the field is overwritten with
                    // DateTime.MinValue formatted as dd/MM/yyyy. It is never sent, because the
                    // upload adds IssueDate only when DocRequiresIssueDates is set.
                    DateTime date = DateTime.MinValue;
                    IssuedDate = date.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                // A required, validated expiry must parse and be strictly after today.
                // DocValidationCheckExpiry is read with .Value, so it must not be null when
                // DocRequiresExpiry is true.
                if (DocumentTypeSelectedItem.DocRequiresExpiry && DocumentTypeSelectedItem.DocValidationCheckExpiry.Value)
                {
                    if (!string.IsNullOrWhiteSpace(ExpiryDate) && DateTime.TryParseExact(ExpiryDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewExpiryDate) && NewExpiryDate > DateTime.Today)
                    {
                        // A required expiry equal to today fails here, since the comparison is
                        // strictly greater than today.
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
                    // Optional expiry: a future date is normalised and a past date is refused. An
                    // expiry equal to today, or text that does not parse, is left exactly as
                    // typed.
                    if (!string.IsNullOrWhiteSpace(ExpiryDate) && DateTime.TryParseExact(ExpiryDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewExpiryDate) && NewExpiryDate > DateTime.Today)
                    {
                        ExpiryDate = NewExpiryDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (!string.IsNullOrWhiteSpace(ExpiryDate) && DateTime.TryParseExact(ExpiryDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewEDate) && NewEDate < DateTime.Today)
                    {
                        // Example: "1/1/20" parses as a date before today and is refused.
                        Error = SeafarerResources.ValidExpiryDate;
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidExpiryDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                }
                // Place and issuer are checked here only for presence; their content is checked by
                // IsEntryTextValid below.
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
                // IsEntryTextValid returning true means the text is refused. Any one of number,
                // place or issuer stops the save.
                if (IsEntryTextValid(DocumentNumber) || IsEntryTextValid(IssuedPlace) || IsEntryTextValid(IssuedBy))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                if ((DocumentTypeSelectedItem.Name.ToLower().Contains("covid") && DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine")) || DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine - covid-19"))
                {
                    // SaveVaccineDetails shows its own alerts; false ends the save here with
                    // nothing uploaded.
                    bool result = await SaveVaccineDetails();
                    if (!result)
                    {
                        return;
                    }
                }
                // This attachment check runs after the vaccine checks, so vaccine errors show
                // first.
                if (DocumentTypeSelectedItem.DocRequiresScan && DocUploadList.Count < 1)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Add Attachment(s)", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // All field checks have passed at this point; SubmitAction still checks
                // connectivity and the attachment cap.
                await SubmitAction();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally
            {
                // The finally clears Busy even when SubmitAction has already navigated away.
                Busy = false;
                AllowNavigation = true;
            }
        }

        /// <summary>
        /// Returns true only when every vaccine check passes. SaveDetails stops its save on false,
        /// and each false path has already shown its own alert.
        /// </summary>
        private async Task<bool> SaveVaccineDetails()
        {
            try
            {
                if (App.IsSessionOut) return false;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    Busy = false;
                    return false;
                }
                string[] formats = {"dd/MM/yyyy",
                            "dd/M/yyyy",
                            "d/M/yyyy",
                            "d/MM/yyyy",
                            "dd/MM/yy",
                            "dd/M/yy",
                            "d/M/yy",
                            "d/MM/yy"};

                // The type is checked before the provider, so with both missing only the type
                // alert shows.
                if (SelectedVaccineType == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync("Vaccine Type", "Please select Vaccine Type", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
                if (SelectedVaccineProvider == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineProvider, SeafarerResources.ValidVaccineProvider, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
                // A first-dose date is demanded only when the provider needs more than one dose
                // and the vaccine type description contains "first". In every other case
                // VaccineDate is not checked.
                if (SelectedVaccineProvider.RequiredDoses > 1 && SelectedVaccineType.Description.ToLower().Contains("first"))
                {
                    // Example: a provider with RequiredDoses 2 and a type described as "First
                    // dose" require this date; RequiredDoses 1 with the same type skips the block.
                    if (!string.IsNullOrWhiteSpace(VaccineDate) && DateTime.TryParseExact(VaccineDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewVaccineDate)
                       && NewVaccineDate <= DateTime.Today)
                    {
                        VaccineDate = NewVaccineDate.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (!string.IsNullOrWhiteSpace(VaccineDate) && DateTime.TryParseExact(VaccineDate, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewVaccineDate1) && NewVaccineDate1 > DateTime.Today)
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineDate, "Please Enter valid date for first vaccine dose", SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return false;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineDate, "Please Enter first vaccine dose date", SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return false;
                    }
                }
                // The completion date is always required. It must parse in one of the day-first
                // formats and be no later than today, and it is normalised to dd/MM/yyyy.
                if (!string.IsNullOrWhiteSpace(VaccineCompletedOn))
                {
                    // Example: a completion date of tomorrow parses but gets the completion alert;
                    // unparseable text gets the generic completion-date alert.
                    if (!string.IsNullOrWhiteSpace(VaccineCompletedOn) && DateTime.TryParseExact(VaccineCompletedOn, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewVaccineCompletedOn) && NewVaccineCompletedOn <= DateTime.Today)
                    {
                        VaccineCompletedOn = NewVaccineCompletedOn.Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (!string.IsNullOrWhiteSpace(VaccineCompletedOn) && DateTime.TryParseExact(VaccineCompletedOn, formats,
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NewVaccineCompletedOn1) && NewVaccineCompletedOn1 > DateTime.Today)
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, "Please Enter valid date for vaccine completion", SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return false;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, SeafarerResources.ValidVaccineCompletedDate, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, SeafarerResources.ValidVaccineCompletedDate, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
                // Both dates are in dd/MM/yyyy by this point. The first dose must fall strictly
                // before completion, so equal dates are refused.
                if (!string.IsNullOrWhiteSpace(VaccineDate) && VaccineDate.ToDateTime() >= VaccineCompletedOn.ToDateTime())
                {
                    // Example: first dose "01/03/2021" with completion "22/03/2021" passes, while
                    // completion "01/03/2021" lands here.
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.VaccineCompletedOn, "Vaccine completion Date should be greater then first dose Date", SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;

                    return false;
                }
                return true;
            }

            catch (Exception ex)
            {
                // An exception counts as a failed check, so SaveDetails stops after the error is
                // logged.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// A single attached PDF must be removed before anything else is added. The current
        /// attachments are passed on so the upload page can show them.
        /// </summary>
        private async Task AddAttachment()
        {
            // With the session out, this returns without navigating.
            if (App.IsSessionOut) return;

            // Only the file path's extension is tested; a single item whose path is null gives a
            // null extension and passes through.
            if (DocUploadList != null && DocUploadList.Count > 0 && DocUploadList.Count < 2 && Path.GetExtension(DocUploadList?.FirstOrDefault().FilePath)?.ToLower() == ".pdf")
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.RemoveSelectedPDF, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return;
            }
            // "From" set to true, the type's details and its guidelines go to the upload page on
            // every call.
            NavigationParameters param = new NavigationParameters()
            {
                { "From",true},
                {"DocType",DocumentTypeSelectedItem},
                {"Guidlines",DocumentTypeSelectedItem?.DocGuidelines}
            };
            if (DocUploadList != null && DocUploadList.Count > 0)
            {
                // Each attachment maps back to a MediaModel with the same fields OnNavigatingTo
                // reads from "ByteImage", so the list survives a round trip through the upload
                // page.
                List<MediaModel> imageCollection = DocUploadList.Select(img => new MediaModel
                {
                    FileName = img.DocumentName,
                    FilePath = img.FilePath,
                    ImageBytes = img.ImageBytes,
                    IsFromScanbot = img.IsFromScanbot,
                    FileSource = img.FileImageSource

                }).ToList();

                param.Add("ImageCollection", imageCollection);
            }
            await Navigation.NavigateAsync("ExpiringCertsUploadPage", param);
        }


        /// <summary>
        /// The first-dose date field shows only for a multi-dose provider combined with a vaccine
        /// type whose description contains "first". This is the same rule SaveVaccineDetails
        /// enforces.
        /// </summary>
        private async Task SetFirstVaccineDateField()
        {
            // The null checks come before each property is read, so with no type or no provider
            // chosen the field is hidden.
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
        /// Carries the entered values, and the vaccine details when a provider is chosen, to the
        /// upload page. The next page can then continue from them.
        /// </summary>
        private async void _docGuidlinesPopup_Disappearing(object sender, EventArgs e)
        {
            try
            {
                // Unlike AddAttachment, this passes the entered metadata and the task context.
                // DocGuidelines is read without a null check, so DocumentTypeSelectedItem must be
                // set, or the catch logs the error and nothing opens.
                NavigationParameters param = new NavigationParameters()
                {
                    {"DocType",DocumentTypeSelectedItem },
                    { "DocNumber",DocumentNumber },
                    {"DocCountry",CountriesSelectedItem },
                    {"IssuedDate",IssuedDate },
                    {"ExpiryDate",ExpiryDate },
                    {"IssuedPlace",IssuedPlace },
                    {"IssuedBy",IssuedBy },
                    {"Guidlines",DocumentTypeSelectedItem.DocGuidelines},
                    {"PageName",PageName},
                    {"TaskDetail",SelectedItem},
                    {NavigationParams.OnCompletePage, _onCompletePage},
                    {NavigationParams.OnCompletePageParameters, _onCompletePageParameters}
                };
                if (SelectedVaccineProvider != null)
                {
                    param.Add("IsCovidVaccine", true);
                    param.Add("SelectedVaccineProvider", SelectedVaccineProvider);
                    param.Add("SelectedVaccineType", SelectedVaccineType);
                    param.Add("VaccineDate", VaccineDate);
                    param.Add("VaccineCompletedOn", VaccineCompletedOn);
                }
                await Navigation.NavigateAsync("ExpiringCertsUploadPage", param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Busy is cleared after the navigation attempt in every outcome.
            Busy = false;
        }

        /// <summary>
        /// The removed item must be an instance taken from DocUploadList, since Remove matches by
        /// reference unless DocumentUploadList overrides equality.
        /// </summary>
        private async void DeleteImageAction(DocumentUploadList param)
        {
            if (param != null)
            {
                DocUploadList.Remove(param);
                // ObservableCollection already raises CollectionChanged; this extra notification
                // makes bindings on the DocUploadList property itself read it again.
                RaisePropertyChanged(nameof(DocUploadList));
            }

        }
        /// <summary>
        /// Builds the file and sends the document. It does no field validation beyond connectivity
        /// and the attachment cap: SaveDetails validates before calling it, while
        /// SubmitMissingAttachmentCommand calls it directly.
        /// </summary>
        private async Task SubmitAction()
        {
            try
            {
                if (App.IsSessionOut) return;

                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    // Offline, this returns without navigating; the caller's finally then clears
                    // Busy.
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.CommonNoInternetConenction, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                // DocMaxImage caps the attachment count per document type. The singular message is
                // used when the cap is 1; otherwise the cap and the type name are formatted into
                // the plural message.
                if (DocUploadList.Count > DocumentTypeSelectedItem.DocMaxImage)
                {
                    // Example: DocMaxImage 3 with four attachments is refused, and 3 and the type
                    // name fill the message's first two placeholders; with DocMaxImage 1, two
                    // attachments use the singular message.
                    string message = DocumentTypeSelectedItem.DocMaxImage == 1 ? SeafarerResources.DocMaxOneImageValidation :
                        SeafarerResources.DocMaxImageValidation;
                    string docMaxImageMessage = string.Format(message, DocumentTypeSelectedItem.DocMaxImage, DocumentTypeSelectedItem.Name);
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, docMaxImageMessage, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }
                byte[] byteArray = null;
                // Images are merged into one PDF. When the first item is already a PDF, only that
                // first item's bytes are sent, as the single-PDF rule in AddAttachment keeps it
                // alone.
                if (DocUploadList.Count > 0 && Path.GetExtension(DocUploadList?.FirstOrDefault().FilePath)?.ToLower() != ".pdf")
                {
                    // Items whose bytes are null are skipped, so the page count can be lower than
                    // the attachment count.
                    IEnumerable<byte[]> documentSources = DocUploadList.Select(p => p.ImageBytes).Where(image => image != null);

                    var document = new RadFixedDocument();
                    foreach (var item in documentSources)
                    {
                        // Each image gets its own A4 page. It is drawn inside the 10 mm margins,
                        // top-aligned and horizontally centred, and scaled to fit the remaining
                        // area.
                        var page = document.Pages.AddPage();
                        // Setting Size to PageSize makes every page A4 whatever the image's own
                        // size.
                        page.Size = PageSize;

                        var editor = new FixedContentEditor(page);
                        // Translating by Left and Top moves the origin about 37.8 units in from
                        // the top-left corner, so the block starts inside the margins.
                        editor.Position.Translate(Margins.Left, Margins.Top);
                        var imageBlock = new Block();
                        imageBlock.HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center;
                        imageBlock.VerticalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.VerticalAlignment.Top;
                        imageBlock.InsertImage(new MemoryStream(item), RemainingPageSize);

                        // DrawBlock lays the block out within the same area from the translated
                        // origin, applying the centre and top alignment set above.
                        editor.DrawBlock(imageBlock, RemainingPageSize);
                    }
                    var provider = new PdfFormatProvider();
                    // The JPEG converter is a process-wide setting of the Telerik library. It must
                    // be set before Export, which encodes the images.
                    FixedExtensibilityManager.JpegImageConverter = new CustomJpegImageConverter();
                    PdfExportSettings settings = new PdfExportSettings();
                    // IsEncrypted false exports the PDF without a password.
                    settings.IsEncrypted = false;
                    // Low image quality keeps the merged PDF small enough to pass the server size
                    // limit checked further down.
                    settings.ImageQuality = Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export.ImageQuality.Low;
                    provider.ExportSettings = settings;
                    // Export writes the whole document, one page per non-null image, into a byte
                    // array.
                    byteArray = provider.Export(document);

                }
                else if (DocUploadList.Count > 0)
                {
                    byteArray = DocUploadList?.FirstOrDefault().ImageBytes;
                }
                // Every run of characters other than letters and digits is removed from the type
                // name, and a ten-digit day, month, two-digit year, hour and minute stamp is
                // appended. "Seaman's Book" becomes "SeamansBook_" followed by those ten digits
                // and ".pdf".
                string fileName = $"{System.Text.RegularExpressions.Regex.Replace(DocumentTypeSelectedItem.Name, "[^0-9a-zA-Z]+", "")}_{DateTime.Now.ToString("ddMMyyHHmm")}.pdf";
                if (byteArray != null && byteArray.Length != 0)
                {
                    // DownloadFile receives the stream, the file name and its extension, which is
                    // ".pdf" here because fileName ends with it.
                    MemoryStream fileStream = new MemoryStream(byteArray);
                    // A copy of the generated file is written through the file downloader before
                    // any upload starts. Nothing is written when there are no bytes.
                    await downloader.DownloadFile(fileStream, fileName, Path.GetExtension(fileName));
                }
                // The branches are tried in order. COVID vaccine documents use their own endpoint.
                // Documents that need no scan and are not a missing scan go without the attachment
                // pipeline. A missing scan attaches to the existing crew document. Everything else
                // creates a document and then attaches the file.
                if (DocumentTypeSelectedItem.Name.ToLower().Contains("covid") && DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine") || DocumentTypeSelectedItem.Name.ToLower().Contains("vaccine - covid-19"))
                {
                    await UploadCovidVaccineDoc(byteArray, fileName);
                }
                else if (!DocumentTypeSelectedItem.DocRequiresScan && DocumentToUpload == null)
                {
                    if (DocUploadList.Count > 0)
                    {
                        // With attachments, the merged or single PDF goes inline with the
                        // metadata; a COVID vaccine type never reaches this branch, whatever its
                        // DocRequiresScan says.
                        await UploadDocWithoutScan(byteArray, fileName);
                    }
                    else
                    {
                        await UploadDocWithoutScan(null, null);
                    }
                }
                else if (DocumentToUpload != null)
                {
                    // These defaults mean a missing or empty extension list gives no pre-signed
                    // stage.
                    bool? ispreSigned = false;
                    int maxSize = 0;
                    string failureReason = string.Empty;
                    List<CloudEntityExtensionDetail> allowedExtentsionList = null;

                    // The allowed-extension list is fetched on each upload, and only its ".pdf"
                    // entry is read, matching the generated file's extension.
                    await InvokeAsync<List<CloudEntityExtensionDetail>>(() => _documentService.GetAllowedExtension("GLAS00000015", "CRWDocs", default),
                    (List<CloudEntityExtensionDetail> res) =>
                    {
                        allowedExtentsionList = res;
                    }, null, true, false);
                    if (allowedExtentsionList != null && allowedExtentsionList.Any())
                    {
                        ispreSigned = allowedExtentsionList.Where(x => x.DetExtension == ".pdf").FirstOrDefault().IsPreSignUrlUpload;
                        maxSize = allowedExtentsionList.Where(x => x.DetExtension == ".pdf").FirstOrDefault().CteMaxUploadSize.GetValueOrDefault();
                    }
                    // Same size rule as the new-document path. maxSize is 0 unless the ".pdf"
                    // entry supplies a limit, and the message truncates to whole megabytes:
                    // 5242880 shows 5.
                    if (maxSize < byteArray.Length)
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Selected file size should be smaller or equal to " + maxSize / 1024 / 1024 + " mb please try again", SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }
                    FileUploadModel updateDocumentRequest = new FileUploadModel();
                    updateDocumentRequest.CloudDetailsData = new CloudFileRequest();
                    // The generated name is used as file name, description and friendly name.
                    updateDocumentRequest.CloudDetailsData.FileName = fileName;
                    updateDocumentRequest.CloudDetailsData.FileDescription = fileName;
                    updateDocumentRequest.CloudDetailsData.EtxTableName = "CRWDocs";
                    updateDocumentRequest.CloudDetailsData.Cancelled = false;
                    updateDocumentRequest.CloudDetailsData.IsFileSync = false;
                    updateDocumentRequest.CloudDetailsData.CloudStatus = CrewDocCloudUploadStatus.requested;
                    // MatchedId links the attachment to the crew document the missing scan belongs
                    // to.
                    updateDocumentRequest.CloudDetailsData.MatchedId = DocumentToUpload.CrewDocumentId;
                    updateDocumentRequest.CloudDetailsData.FriendlyFileName = fileName;
                    updateDocumentRequest.CloudDetailsData.EtxId = "GLAS00000015";
                    // The "CrewID" application property must exist, because the dictionary indexer
                    // throws on a missing key.
                    updateDocumentRequest.CloudDetailsData.CrewId = Xamarin.Forms.Application.Current.Properties["CrewID"] as string;
                    updateDocumentRequest.CloudDetailsData.DocumentFileSize = 0;
                    updateDocumentRequest.CloudDetailsData.Reference2 = "GLAS00000002";
                    var fileContent = new StreamContent(new MemoryStream(byteArray));
                    var requestContent = new MultipartFormDataContent();

                    // MultipartFormDataContent already carries a multipart/form-data type with a
                    // boundary parameter; setting MediaType changes only the media type and keeps
                    // the boundary.
                    requestContent.Headers.ContentType.MediaType = "multipart/form-data";
                    // The file part is named "FileDetails" and the JSON metadata part
                    // "CloudDetailsData"; the same two names are used on the new-document path.
                    requestContent.Add(fileContent, @"FileDetails", fileName);
                    requestContent.Add(new StringContent(JsonConvert.SerializeObject(updateDocumentRequest.CloudDetailsData)), "CloudDetailsData");
                    CloudDocumentUploadResponse uploadResponse = null;
                    await InvokeAsync<CloudDocumentUploadResponse>(() => _documentService.UploadCrewDocumentAttachment(requestContent, default), (CloudDocumentUploadResponse res) =>
                    {
                        uploadResponse = res;
                    }, null, true, false);
                    if (uploadResponse != null && uploadResponse.OperationSuccess)
                    {
                        if (ispreSigned.HasValue && ispreSigned.Value)
                        {
                            
                            // This second stage runs only when the allowed-extension entry for
                            // ".pdf" asks for a pre-signed upload. The attachment call above only
                            // registered the file. The bytes are then sent with a PUT to the URL
                            // it returned, and the metadata update below records whether that
                            // worked.
                            HttpWebRequest httpRequest = WebRequest.Create(uploadResponse.PreSignedUrl) as HttpWebRequest;
                            httpRequest.Method = "PUT";
                            // GetRequestStream runs synchronously on the calling thread, and the
                            // using block closes the request stream before the response is
                            // requested.
                            using (Stream dataStream = httpRequest.GetRequestStream())
                            {
                                // Example: 20000 bytes go out as writes of 8000, 8000 and 4000
                                // bytes.
                                byte[] buffer = new byte[8000];
                                using (MemoryStream myfileStream = new MemoryStream(byteArray))
                                {
                                    int bytesRead = 0;
                                    while ((bytesRead = myfileStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        dataStream.Write(buffer, 0, bytesRead);
                                    }
                                }
                            }
                            HttpWebResponse response = null;
                            try
                            {
                                // GetResponse blocks, so it runs on a worker thread. A
                                // WebException leaves response null and keeps only its message for
                                // the failure reason. In that case the status is recorded as error
                                // instead of the exception leaving this method.
                                response = await Task.Run(() => httpRequest.GetResponse() as HttpWebResponse);
                            }
                            catch (WebException we)
                            {
                                failureReason = "Exception: " + we.Message;
                            }



                            UpdateDocumentMetadataRequest newupdateDocumentRequest = new UpdateDocumentMetadataRequest();
                            // Only HTTP 200 counts as uploaded. Any other status, or no response
                            // at all, is recorded as error, with the status code, description and
                            // exception text joined into FailureReason.
                            if (response != null && response.StatusCode == HttpStatusCode.OK)
                            {
                                newupdateDocumentRequest.EttIds = new List<string>() { uploadResponse.Identifier };
                                newupdateDocumentRequest.CloudUploadStatus = CrewDocCloudUploadStatus.uploaded;
                            }
                            else
                            {
                                newupdateDocumentRequest.EttIds = new List<string>() { uploadResponse.Identifier };
                                newupdateDocumentRequest.CloudUploadStatus = CrewDocCloudUploadStatus.error;
                                // HttpWebRequest.GetResponse throws a WebException for 4xx and 5xx
                                // statuses, so those arrive with response null and only the
                                // exception text. Example: with no response and failureReason
                                // "Exception: X", the reason is "Presigned url upload failed: "
                                // followed by a space and "Exception: X".
                                newupdateDocumentRequest.FailureReason = "Presigned url upload failed: " + (response != null ? string.Format("Status: {0} {1} ", response.StatusCode, response.StatusDescription) : "") + (" " + failureReason);
                            }
                            bool metaUpdateResponse = false;
                            await InvokeAsync<bool>(() => _documentService.UpdateCrewDocumentMetadata(newupdateDocumentRequest, default), (bool res) =>
                            {
                                metaUpdateResponse = res;
                            }, null, true, false);

                            // The metadata update is sent first in both outcomes, so the server
                            // always hears the result before the user sees the retry alert.
                            if (response?.StatusCode != HttpStatusCode.OK)
                            {
                                IsPopUpDisplayed = true;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                                return;
                            }
                        }

                        // _pageName is the backing field of PageName, so the task branch follows
                        // the "PageName" parameter.
                        if (_pageName == "TasksDetailsPage")
                        {
                            await MarkTaskComplete();

                            // If the task update failed, MarkTaskComplete has already alerted and
                            // the user stays on this page with the attachment stored.
                            if (_isOperationPerformed)
                            {
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                        }
                        else
                        {
                            await NavigateToStatusPage(DocUploadStatus.Success);
                        }
                    }
                    else
                    {
                        // This path created no new crew document, so a failed attachment only
                        // shows the retry alert, with nothing to delete.
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    // New-document path: the crew document is created first, and the file is
                    // attached in the callback once its CrewDocId is known.
                    UploadDocumentRequest request = new UploadDocumentRequest();
                    Dictionary<string, string> inputParams = new Dictionary<string, string>();
                    inputParams.Add("FileName", fileName);
                    request.FileName = fileName;
                    inputParams.Add("Comments", string.Empty);
                    request.Comments = string.Empty;
                    inputParams.Add("Description", DocumentTypeSelectedItem.Name);
                    request.Description = DocumentTypeSelectedItem.Name;
                    inputParams.Add("CrewId", _appSettings.CrewId);
                    request.CrewId = _appSettings.CrewId;
                    inputParams.Add("DocumentTypeId", DocumentTypeSelectedItem.Id.ToString());
                    request.DocumentTypeId = DocumentTypeSelectedItem.Id.ToString();
                    inputParams.Add("DocumentNumber", DocumentNumber);
                    request.DocumentNumber = DocumentNumber;
                    inputParams.Add("FromMobile", "True");
                    request.FromMobile = true;
                    // DocumentType and DocumentCategory take the same fixed values on every
                    // creation request in this class.
                    request.DocumentType = "Personal";
                    request.DocumentCategory = "CrewDocument";
                    // When SaveDetails ran first, it has already refused a missing country for
                    // these types.
                    if (DocumentTypeSelectedItem.DocRequiresCountry)
                    {
                        inputParams.Add("CountryId", CountriesSelectedItem.Id);
                        request.CountryId = CountriesSelectedItem.Id;
                    }
                    if (DocumentTypeSelectedItem.DocRequiresIssueDates)
                    {
                        // A blank date is left out, so the request's date stays unset.
                        if (!string.IsNullOrWhiteSpace(IssuedDate))
                        {
                            inputParams.Add("IssueDate", IssuedDate);
                            request.IssueDate = IssuedDate.ToDateTime();
                        }
                    }
                    if (DocumentTypeSelectedItem.DocRequiresExpiry)
                    {
                        if (!string.IsNullOrWhiteSpace(ExpiryDate))
                        {
                            inputParams.Add("ExpiryDate", ExpiryDate);
                            request.ExpiryDate = ExpiryDate.ToDateTime();
                        }
                    }
                    if (DocumentTypeSelectedItem.DocRequiresPlace)
                    {
                        inputParams.Add("IssuePlace", IssuedPlace);
                        request.IssuePlace = IssuedPlace;
                    }
                    if (DocumentTypeSelectedItem.DocRequiresIssuedBy)
                    {
                        inputParams.Add("IssuedBy", IssuedBy);
                        request.IssuedBy = IssuedBy;
                    }
                    if (_pageName == "TasksDetailsPage")
                    {
                        // SelectedItem must be set when PageName is "TasksDetailsPage", since its
                        // Id is read without a null check.
                        inputParams.Add("TaskId", SelectedItem.Id);
                        request.TaskId = SelectedItem.Id;
                    }
                    // The callback carries the rest of the flow: size check, attachment, optional
                    // pre-signed upload, archive and navigation.
                    await InvokeAsync<UploadCrewDocumentResponse>(() => _documentService.UploadCrewDocument(request, GetCurrentCancellationToken()), async (UploadCrewDocumentResponse ucdr) =>
                    {
                        if (ucdr != null)
                        {
                            if (ucdr.OperationSuccess)
                            {
                                if (ucdr.Content != null)
                                {
                                    string jsonString = ucdr.Content.ToString();
                                    // The created document comes back as loosely typed content. It
                                    // is re-serialised and read as DocumentResponse so that
                                    // CrewDocId can link the attachment and, on failure, the
                                    // delete.
                                    DocumentResponse documentResponse = JsonConvert.DeserializeObject<DocumentResponse>(jsonString);
                                    bool? ispreSigned = false;
                                    int maxSize = 0;
                                    string failureReason = string.Empty;
                                    List<CloudEntityExtensionDetail> allowedExtentsionList = null;
                                    await InvokeAsync<List<CloudEntityExtensionDetail>>(() => _documentService.GetAllowedExtension("GLAS00000015", "CRWDocs", default),
                                    (List<CloudEntityExtensionDetail> res) =>
                                    {
                                        allowedExtentsionList = res;
                                    }, null, true, false);
                                    if (allowedExtentsionList != null && allowedExtentsionList.Any())
                                    {
                                        ispreSigned = allowedExtentsionList.Where(x => x.DetExtension == ".pdf").FirstOrDefault().IsPreSignUrlUpload;
                                        maxSize = allowedExtentsionList.Where(x => x.DetExtension == ".pdf").FirstOrDefault().CteMaxUploadSize.GetValueOrDefault();
                                    }
                                    // maxSize stays 0 when no extension list or no ".pdf" entry
                                    // comes back, so any non-empty file is refused here. The limit
                                    // shown is in whole megabytes by integer division: 5242880
                                    // bytes reads as 5, and 1500000 bytes reads as 1. The crew
                                    // document created above is deleted, so no record stays
                                    // behind without a file.
                                    if (maxSize < byteArray.Length)
                                    {
                                        // The delete result is not inspected; the size alert shows
                                        // whatever the delete returned.
                                        await InvokeAsync<UpdateResponse<bool>>(() => _documentService.DeleteCrewDocument(documentResponse?.CrewDocId, default), (UpdateResponse<bool> res) => { }, null, true, false);
                                        IsPopUpDisplayed = true;
                                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Selected file size should be smaller or equal to " + maxSize / 1024 / 1024 + " mb please try again", SeafarerResources.ButtonOk);
                                        IsPopUpDisplayed = false;
                                        return;
                                    }
                                    FileUploadModel updateDocumentRequest = new FileUploadModel();
                                    updateDocumentRequest.CloudDetailsData = new CloudFileRequest();
                                    updateDocumentRequest.CloudDetailsData.FileName = fileName;
                                    updateDocumentRequest.CloudDetailsData.FileDescription = fileName;
                                    updateDocumentRequest.CloudDetailsData.EtxTableName = "CRWDocs";
                                    updateDocumentRequest.CloudDetailsData.Cancelled = false;
                                    updateDocumentRequest.CloudDetailsData.IsFileSync = false;
                                    updateDocumentRequest.CloudDetailsData.CloudStatus = CrewDocCloudUploadStatus.requested;
                                    // MatchedId is the new CrewDocId, linking the attachment to
                                    // the document just created.
                                    updateDocumentRequest.CloudDetailsData.MatchedId = documentResponse?.CrewDocId;
                                    updateDocumentRequest.CloudDetailsData.FriendlyFileName = fileName;
                                    updateDocumentRequest.CloudDetailsData.EtxId = "GLAS00000015";
                                    updateDocumentRequest.CloudDetailsData.CrewId = Xamarin.Forms.Application.Current.Properties["CrewID"] as string;
                                    updateDocumentRequest.CloudDetailsData.DocumentFileSize = 0;
                                    updateDocumentRequest.CloudDetailsData.Reference2 = "GLAS00000002";
                                    var fileContent = new StreamContent(new MemoryStream(byteArray));
                                    var requestContent = new MultipartFormDataContent();

                                    requestContent.Headers.ContentType.MediaType = "multipart/form-data";
                                    requestContent.Add(fileContent, @"FileDetails", fileName);
                                    requestContent.Add(new StringContent(JsonConvert.SerializeObject(updateDocumentRequest.CloudDetailsData)), "CloudDetailsData");
                                    CloudDocumentUploadResponse uploadResponse = null;
                                    await InvokeAsync<CloudDocumentUploadResponse>(() => _documentService.UploadCrewDocumentAttachment(requestContent, default), (CloudDocumentUploadResponse res) =>
                                    {
                                        uploadResponse = res;
                                    }, null, true, false);
                                    if (uploadResponse != null && uploadResponse.OperationSuccess)
                                    {
                                        if (ispreSigned.HasValue && ispreSigned.Value)
                                        {
                                            HttpWebRequest httpRequest = WebRequest.Create(uploadResponse.PreSignedUrl) as HttpWebRequest;
                                            httpRequest.Method = "PUT";
                                            using (Stream dataStream = httpRequest.GetRequestStream())
                                            {
                                                byte[] buffer = new byte[8000];
                                                using (MemoryStream myfileStream = new MemoryStream(byteArray))
                                                {
                                                    int bytesRead = 0;
                                                    while ((bytesRead = myfileStream.Read(buffer, 0, buffer.Length)) > 0)
                                                    {
                                                        dataStream.Write(buffer, 0, bytesRead);
                                                    }
                                                }
                                            }
                                            HttpWebResponse response = null;
                                            try
                                            {
                                                response = await Task.Run(() => httpRequest.GetResponse() as HttpWebResponse);
                                            }
                                            catch (WebException we)
                                            {
                                                failureReason = "Exception: " + we.Message;
                                            }

                                            UpdateDocumentMetadataRequest newupdateDocumentRequest = new UpdateDocumentMetadataRequest();
                                            if (response != null && response.StatusCode == HttpStatusCode.OK)
                                            {
                                                newupdateDocumentRequest.EttIds = new List<string>() { uploadResponse.Identifier };
                                                newupdateDocumentRequest.CloudUploadStatus = CrewDocCloudUploadStatus.uploaded;
                                            }
                                            else
                                            {
                                                newupdateDocumentRequest.EttIds = new List<string>() { uploadResponse.Identifier };
                                                newupdateDocumentRequest.CloudUploadStatus = CrewDocCloudUploadStatus.error;
                                                newupdateDocumentRequest.FailureReason = "Presigned url upload failed: " + (response != null ? string.Format("Status: {0} {1} ", response.StatusCode, response.StatusDescription) : "") + (" " + failureReason);
                                            }
                                            bool metaUpdateResponse = false;
                                            await InvokeAsync<bool>(() => _documentService.UpdateCrewDocumentMetadata(newupdateDocumentRequest, default), (bool res) =>
                                            {
                                                metaUpdateResponse = res;
                                            }, null, true, false);

                                            // When a new crew document was created but its file
                                            // never reached storage, that document is deleted, so
                                            // no record stays behind without a file.
                                            if (response?.StatusCode != HttpStatusCode.OK)
                                            {
                                                UpdateResponse<bool> deleteresponse = null;
                                                await InvokeAsync<UpdateResponse<bool>>(() => _documentService.DeleteCrewDocument(documentResponse?.CrewDocId, default), (UpdateResponse<bool> res) =>
                                                {
                                                    deleteresponse = res;
                                                }, null, true, false);
                                                IsPopUpDisplayed = true;
                                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                                IsPopUpDisplayed = false;
                                                return;
                                            }
                                        }
                                        // The archive request reuses the crew, type, country and
                                        // expiry already sent with the upload.
                                        CrewDocArchiveRequest docArchiveRequest = new CrewDocArchiveRequest();
                                        // DocId carries the document type id, not the crew
                                        // document id.
                                        docArchiveRequest.CrewId = request.CrewId;
                                        docArchiveRequest.DocId = request.DocumentTypeId;
                                        docArchiveRequest.CountryId = request.CountryId;
                                        docArchiveRequest.ExpiryDate = request.ExpiryDate;

                                        // For task uploads, navigation to the status page happens
                                        // only if the task was marked complete. If it was not, the
                                        // user stays here after the error alert. Archiving runs in
                                        // either case.
                                        if (_pageName == "TasksDetailsPage")
                                        {
                                            await MarkTaskComplete();
                                            // ArchiveDoc is not awaited, so archiving runs
                                            // alongside the status check and navigation.
                                            ArchiveDoc(docArchiveRequest);

                                            if (_isOperationPerformed)
                                            {
                                                await NavigateToStatusPage(DocUploadStatus.Success);
                                            }
                                        }
                                        else
                                        {
                                            // Archiving starts before navigation but may finish
                                            // after it.
                                            ArchiveDoc(docArchiveRequest);
                                            await NavigateToStatusPage(DocUploadStatus.Success);
                                        }
                                    }
                                    else
                                    {
                                        //Delete the crewdocument which has been uploaded in the api
                                        UpdateResponse<bool> response = null;
                                        await InvokeAsync<UpdateResponse<bool>>(() => _documentService.DeleteCrewDocument(documentResponse?.CrewDocId, default), (UpdateResponse<bool> res) =>
                                        {
                                            response = res;
                                        }, null, true, false);
                                        IsPopUpDisplayed = true;
                                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                                        IsPopUpDisplayed = false;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                IsPopUpDisplayed = true;
                                // The server's message is shown when present, otherwise the
                                // generic retry text.
                                string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                                IsPopUpDisplayed = false;
                            }
                        }
                        else
                        {
                            // A null response to the creation request shows the retry alert and
                            // leaves nothing to delete.
                            IsPopUpDisplayed = true;
                            await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                            IsPopUpDisplayed = false;
                        }
                    }, null, true, false);
                }
            }
            catch (Exception ex)
            {
                // A gateway timeout is recognised only by the exception message matching the enum
                // name "GatewayTimeout". Such a timeout sends the user to the poor-internet status
                // page before the error is logged.
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    // Only this exact message leads to the poor-internet page; any other exception
                    // is only logged and the user stays on this page.
                    await NavigateToStatusPage(DocUploadStatus.PoorInternet);
                }
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }
        /// <summary>
        /// This is async void and is not awaited by its callers. Navigation can proceed before
        /// archiving finishes, and any failure is swallowed here.
        /// </summary>
        private async void ArchiveDoc(CrewDocArchiveRequest docArchiveRequest)
        {
            try
            {

                bool archiveResponse = false;
                await InvokeAsync<bool>(() => _documentService.ArchiveCrewDoc(docArchiveRequest, default), (bool res) =>
                {
                    archiveResponse = res;
                }, null, true, false);
                 
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SubmitAction awaits this, so it returns only after the COVID upload and its navigation
        /// complete, and the upload's exceptions reach SubmitAction's catch.
        /// </summary>
        private async Task UploadCovidVaccineDoc(byte[] byteArray, string fileName)
        {
            UploadCovidDocumentRequest request = new UploadCovidDocumentRequest();
            // A null byte array, as when no attachments exist, sends null file content rather than
            // an empty string.
            request.Base64FileContent = byteArray != null ? Convert.ToBase64String(byteArray) : null;
            Dictionary<string, string> inputParams = new Dictionary<string, string>();
            inputParams.Add("FileName", fileName);
            request.FileName = fileName;
            inputParams.Add("CrewId", _appSettings.CrewId);
            request.CrewId = _appSettings.CrewId;
            inputParams.Add("DocumentTypeId", DocumentTypeSelectedItem.Id.ToString());
            request.DocumentTypeId = DocumentTypeSelectedItem.Id.ToString();
            request.DocumentType = "Personal";
            request.DocumentCategory = "CrewDocument";
            if (DocumentTypeSelectedItem.DocRequiresCountry)
            {
                inputParams.Add("CountryId", CountriesSelectedItem.Id);
                request.CountryId = CountriesSelectedItem.Id;
            }
            if (DocumentTypeSelectedItem.DocRequiresIssueDates)
            {
                // For COVID documents the completion date stands in as the issue date. It is
                // reparsed from the dd/MM/yyyy string left by SaveVaccineDetails.
                inputParams.Add("IssueDate", VaccineCompletedOn.ToDateTime().ToString());
                // The request keeps the DateTime itself, while the inputParams copy above is its
                // ToString in the current culture.
                request.IssueDate = VaccineCompletedOn.ToDateTime();
            }
            if (DocumentTypeSelectedItem.DocRequiresPlace)
            {
                inputParams.Add("IssuePlace", IssuedPlace);
                request.IssuePlace = IssuedPlace;
            }
            if (_pageName == "TasksDetailsPage")
            {
                inputParams.Add("TaskId", SelectedItem.Id);
                request.TaskId = SelectedItem.Id;
            }

            // The vaccine block is sent only when a provider is chosen and a completion date
            // exists. The provider Id and type Identifier must parse as integers.
            if (SelectedVaccineProvider != null && VaccineCompletedOn != null)
            {
                // IssueDate is set again to the completion date, so it is present even when the
                // type has no DocRequiresIssueDates.
                request.IssueDate = VaccineCompletedOn.ToDateTime();
                CovidVaccine covidVaccine = new CovidVaccine();
                covidVaccine.ProviderId = int.Parse(SelectedVaccineProvider.Id);
                // SelectedVaccineType is read without a null check; SaveVaccineDetails refuses a
                // missing type before SaveDetails reaches this.
                covidVaccine.TypeId = int.Parse(SelectedVaccineType.Identifier);
                // The first-dose date is optional here. It is set only for the multi-dose
                // first-dose case that SaveVaccineDetails validated.
                if (!string.IsNullOrWhiteSpace(VaccineDate))
                {
                    covidVaccine.VaccineDate = VaccineDate.ToDateTime();
                }
                covidVaccine.VaccineCompletedOn = VaccineCompletedOn.ToDateTime();
                request.CovidVaccine = covidVaccine;
            }
            // The COVID document goes in one request with the file inline as base64, without the
            // allowed-extension lookup, size check or pre-signed stage used for other documents.
            await InvokeAsync<UploadCrewDocumentResponse>(() => _documentService.UploadCovidVaccineDocument(request, GetCurrentCancellationToken()), async (UploadCrewDocumentResponse ucdr) =>
            {
                if (ucdr != null)
                {
                    if (ucdr.OperationSuccess)
                    {
                        // Uploads from a task navigate only when the task was marked complete;
                        // other pages go straight to the success page.
                        if (_pageName == "TasksDetailsPage")
                        {
                            await MarkTaskComplete();

                            if (_isOperationPerformed)
                            {
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                        }
                        else
                        {
                            await NavigateToStatusPage(DocUploadStatus.Success);
                        }
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }, null, true, false);
        }

        /// <summary>
        /// Creates the crew document through the without-scan endpoint in a single request, with
        /// any file inline as base64; there is no allowed-extension lookup, size check or
        /// pre-signed stage here.
        /// </summary>
        private async Task UploadDocWithoutScan(byte[] byteArray, string fileName)
        {
            UploadDocumentRequest request = new UploadDocumentRequest();
            Dictionary<string, string> inputParams = new Dictionary<string, string>();
            // File name and content are sent only together. The no-attachment call passes null for
            // both, so the request carries metadata alone.
            if (byteArray != null && !string.IsNullOrWhiteSpace(fileName))
            {
                inputParams.Add("FileName", fileName);
                request.Base64FileContent = Convert.ToBase64String(byteArray);
                request.FileName = fileName;
            }

            inputParams.Add("Comments", string.Empty);
            request.Comments = string.Empty;
            inputParams.Add("Description", DocumentTypeSelectedItem.Name);
            request.Description = DocumentTypeSelectedItem.Name;
            inputParams.Add("CrewId", _appSettings.CrewId);
            request.CrewId = _appSettings.CrewId;
            inputParams.Add("DocumentTypeId", DocumentTypeSelectedItem.Id.ToString());
            request.DocumentTypeId = DocumentTypeSelectedItem.Id.ToString();
            inputParams.Add("DocumentNumber", DocumentNumber);
            request.DocumentNumber = DocumentNumber;
            inputParams.Add("FromMobile", "True");
            request.FromMobile = true;
            request.DocumentType = "Personal";
            request.DocumentCategory = "CrewDocument";
            if (DocumentTypeSelectedItem.DocRequiresCountry)
            {
                inputParams.Add("CountryId", CountriesSelectedItem.Id);
                request.CountryId = CountriesSelectedItem.Id;
            }
            if (DocumentTypeSelectedItem.DocRequiresIssueDates)
            {
                inputParams.Add("IssueDate", IssuedDate);
                request.IssueDate = IssuedDate.ToDateTime();
            }
            if (DocumentTypeSelectedItem.DocRequiresExpiry)
            {
                inputParams.Add("ExpiryDate", ExpiryDate);
                request.ExpiryDate = ExpiryDate.ToDateTime();
            }
            if (DocumentTypeSelectedItem.DocRequiresPlace)
            {
                inputParams.Add("IssuePlace", IssuedPlace);
                request.IssuePlace = IssuedPlace;
            }
            if (DocumentTypeSelectedItem.DocRequiresIssuedBy)
            {
                inputParams.Add("IssuedBy", IssuedBy);
                request.IssuedBy = IssuedBy;
            }
            if (_pageName == "TasksDetailsPage")
            {
                inputParams.Add("TaskId", SelectedItem.Id);
                request.TaskId = SelectedItem.Id;
            }
            await InvokeAsync<UploadCrewDocumentResponse>(() => _documentService.UploadCrewDocumentWithoutScan(request, GetCurrentCancellationToken()), async (UploadCrewDocumentResponse ucdr) =>
            {
                // The raw response is kept on UploadCrewDocumentResponse before it is checked.
                UploadCrewDocumentResponse = ucdr;
                if (ucdr != null)
                {
                    if (ucdr.OperationSuccess)
                    {
                        if (_pageName == "TasksDetailsPage")
                        {
                            await MarkTaskComplete();

                            if (_isOperationPerformed)
                            {
                                await NavigateToStatusPage(DocUploadStatus.Success);
                            }
                        }
                        else
                        {
                            await NavigateToStatusPage(DocUploadStatus.Success);
                        }
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        string errorMessage = string.IsNullOrWhiteSpace(ucdr.ErrorMessage) ? SeafarerResources.TryAgain : ucdr.ErrorMessage;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, errorMessage, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                }
            }, null, true, false);
        }
       
        /// <summary>
        /// On success, _isOperationPerformed is set to true. Callers read that flag to decide
        /// whether to navigate, and the status page receives it as "Result".
        /// </summary>
        private async Task MarkTaskComplete()
        {
            try
            {
                
                // Offline, _isOperationPerformed keeps its value, and callers skip navigation when
                // it is still false.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                else
                {
                    AllowNavigation = false;
                    Busy = true;
                    // TaskStatus here is the enum from this namespace, aliased at the top, not the
                    // task-library enum of the same name.
                    int TaskStatusVal = Convert.ToInt32(TaskStatus.Completed);
                    Busy = true;
                    // The task is completed through its RecipientId, with the Completed enum sent
                    // as its integer value.
                    await InvokeAsync<TaskStatusUpdateResponse>(() => _taskService.UpdateTaskStatus(GetCurrentCancellationToken(), SelectedItem.RecipientId, TaskStatusVal), result => status = result, null, true, false);
                    // A failed update shows the server's ErrorMessage and leaves
                    // _isOperationPerformed unchanged.
                    if (status.OperationSuccess)
                    {
                        _isOperationPerformed = true;
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, status.ErrorMessage, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                    Busy = false;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // These run after both the success path and a caught exception; the offline return
            // skips them, but Busy was not raised on that path.
            AllowNavigation = true;
            Busy = false;
        }
        /// <summary>
        /// The completion target and its parameters received on arrival are passed through, so the
        /// status page can return the user to the screen that opened this one.
        /// </summary>
        private async Task NavigateToStatusPage(DocUploadStatus docUploadStatus)
        {
            
            // UploadStatus tells the status page which outcome to show: Success after uploads,
            // PoorInternet after a gateway timeout. Result carries _isOperationPerformed, which is
            // false unless a task was marked complete.
            NavigationParameters navParams = new NavigationParameters()
                {
                    { NavigationParams.OnCompletePage, _onCompletePage},
                    { NavigationParams.OnCompletePageParameters, _onCompletePageParameters},
                    { "UploadStatus", docUploadStatus},
                    { "Result", _isOperationPerformed},
                    { "IsFromProfile",IsFromProfile }
                };

            await Navigation.NavigateAsync("DocumentUploadStatus", navParams);
        }

        /// <summary>
        /// Without a flag, the global help URL opens in the system browser. With it, the document
        /// type's CMS guidance is loaded and shown inside the page.
        /// </summary>
        private async Task GetDocumentHelpAsync(bool isForCMSpopup = false)
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                Busy = false;
                return;
            }

            if (!isForCMSpopup)
            {
                GlobalSetting _globalSetting = await GetGlobalSetting();
                if (_globalSetting != null && !string.IsNullOrWhiteSpace(_globalSetting.SeafarerMobile_DocUploadHelpUrl))
                {
                    // UriBuilder accepts a URL without a scheme and then uses http.
                    Uri Url = new UriBuilder(_globalSetting.SeafarerMobile_DocUploadHelpUrl).Uri;
                    // SystemPreferred opens the link in an in-app browser where the platform
                    // offers one, otherwise in the system browser.
                    await Browser.OpenAsync(Url, BrowserLaunchMode.SystemPreferred);
                }
            }
            else
            {
                if (DocumentTypeSelectedItem != null && DocumentTypeSelectedItem.HasCMSGuidance)
                {
                    CmsGuidance cmsGuidance = null;
                    await InvokeAsync<CmsGuidance>(() => _contentService.GetDocumentCMSGuidance(DocumentTypeSelectedItem.Id, GetCurrentCancellationToken()), (CmsGuidance result) =>
                    {
                        cmsGuidance = result;
                    }, null, true, false);
                    // A null guidance leaves the panel hidden; otherwise the panel flag is set
                    // whatever GetCmsContentDetails returned.
                    if (cmsGuidance != null)
                    {
                        await GetCmsContentDetails(cmsGuidance);
                        ShowDocumentCmsGuidance = true; 
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the CMS body for the guidance's id, token and hash and renders it into
        /// HtmlContent. Returns true only when content came back and rendered without an exception;
        /// GetDocumentHelpAsync does not look at the result.
        /// </summary>
        private async Task<bool> GetCmsContentDetails(CmsGuidance cmsGuidance)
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
                Busy = true;
                string CmsDetails = null;
                await InvokeAsync<string>(() => _contentService.GetCmsDetails(cmsGuidance.CmsId, cmsGuidance.Token, cmsGuidance.CdnHash, GetCurrentCancellationToken()), (string result) =>
                {
                    CmsDetails = result;
                }, null, true, true);
                // The guidance panel is filled only when content comes back. Otherwise this
                // returns false and nothing is rendered.
                if (CmsDetails.IsNotNullOrWhiteSpace())
                {
                    RenderPage(CmsDetails);
                    return true;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
            finally
            {
                // The finally clears Busy on every exit, including the offline return inside the
                // try.
                Busy = false;
            }

            return false;
        }

        /// <summary>
        /// Expects the CMS JSON to contain story.content.body. Each body entry becomes an HTML
        /// fragment, in order, wrapped in one page with the shared campaign style.
        /// </summary>
        private void RenderPage(string contentCMS)
        {
            // Invalid JSON throws here; the exception reaches GetCmsContentDetails' catch, which
            // logs it and returns false.
            JObject JHtmlDoc = JObject.Parse(contentCMS);

            // A missing "story", "content" or "body" makes the next index a null access, which
            // throws and is handled the same way.
            IList<JToken> results = JHtmlDoc["story"]["content"]["body"].Children().ToList();
            var htmlString = string.Empty;
            foreach (var item in results)
            {
                // Each missing property becomes null through ?., so GetHtml receives only the
                // fields the entry has.
                CmsContent contentProps = new CmsContent
                {
                    text = item["text"]?.ToString(),
                    type = item["type"]?.ToString(),
                    strong = item["strong"]?.ToString(),
                    component = item["component"]?.ToString(),
                    image = item["image"]?.ToString(),
                    style = item["style"]?.ToString(),
                    height = item["height"]?.ToString(),
                    alt_text = item["alt_text"]?.ToString(),
                    video = item["video"]?.ToString(),
                    link = item["link"]?.ToString()
                };
                // Fragments are concatenated in body order into one string.
                htmlString += contentProps.GetHtml();
            }

            // The fragments sit inside a box and a content row under an empty header row, with the
            // campaign style inlined in the head.
            HtmlContent = "<!DOCTYPE html><html lang='en' xmlns='http://www.w3.org/1999/xhtml'>" +
                "<head><meta charset='utf-8' /><meta name='viewport' content='width=device-width,initial-scale=1'>" +
                "<title></title><style>  " + HtmlStyleContant.CampaignStyle + "</style></head>" +
                "<body>" +
                "<div class='box'>" +
                "<div class='row header'></div>" +
                "<div class='row content'>" +

                htmlString
                + "</div></div>" +
                "</body></html>";
            // Flipping IsHelpSelected shows or hides the help view that renders HtmlContent.
            IsHelpSelected = !IsHelpSelected;
        }
        #endregion
    }
}
