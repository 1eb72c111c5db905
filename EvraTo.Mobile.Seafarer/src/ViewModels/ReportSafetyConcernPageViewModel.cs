/*
 * Drives a three-step form for reporting a safety observation, which is either sent to the server
 * or, without a connection, stored on the device. On a fresh navigation, OnNavigatingTo loads
 * locations, observation types, rules, potential consequences and dropdown lookups, each from the
 * server with a local cache as the offline source. Next and Back move between the steps by setting
 * StepOne, StepTwo and StepThree together, and steps one and two are validated before moving on.
 * Photos come from the camera, through an image editor, or from the gallery through
 * event-aggregator events, and collect in DocUploadList. Submitting turns those photos into one
 * PDF, builds an IncidentDetails from the form state, and then either posts it and shows a status
 * panel or saves it locally under a new local id.
 */
using EvraTo.Mobile.Seafarer.Event;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Data;
using System;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Globalization;
using Telerik.Documents.Primitives;
using Telerik.Windows.Documents.Extensibility;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf.Export;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.Windows.Documents.Fixed.Model.Editing;
using Telerik.Windows.Documents.Fixed.Model.Editing.Flow;
using Telerik.Windows.Documents.Media;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class ReportSafetyConcernPageViewModel : SeafarerBaseViewModel
    {
        #region PrivateVariables
        /// <summary>
        /// Records whether the last server submission succeeded. SaveSafetyConcernDetails sets it
        /// along with the status panel, and CloseStatusCommandAction reads it to decide whether to
        /// hide the panel before returning to the root page.
        /// </summary>
        bool _isStatusSuccess;
        DelegateCommand _closeStatusCommand;
        DelegateCommand _anonymousSwitchToggleCommand;
        DelegateCommand<IconLookUp> _selectedRuleTapCommand;
        DelegateCommand<string> _selectedInfoTooltipTapCommand;
        DelegateCommand _closeTooltipTapCommand;
        /// <summary>
        /// The time of day picked for the observation. It defaults to the current time on a fresh
        /// navigation, and ValidateStepOneForm adds it to the parsed date to form NewNextDate.
        /// </summary>
        TimeSpan _time;
        /// <summary>
        /// The date is kept as text so the user can type it. ValidateStepOneForm parses it with
        /// several day/month/year patterns and rewrites it as dd/MM/yyyy once it is accepted.
        /// </summary>
        string _incidentDate;
        string _observationsText;
        string _observeDropdownLabel;
        List<SafetyOperation> _observeDropDownList;
        SafetyUnsafeAct _selectedUnsafeActDropDown;
        SafetyUnsafeCondition _selectedUnsafeConditionDropDown;
        SafetyOperation _selectedOperationDropDown;
        string _operationDropdownLabel;
        bool _isUnsafeActDropdownVisible;
        bool _isUnsafeConditionDropdownVisible;
        bool _isOperationDropdownVisible;
        /// <summary>
        /// When true, the report is flagged anonymous in IncidentDetails and also in the separate
        /// argument passed to PostSafetyIncidentDetails. AnonymousToggle asks for confirmation when
        /// it becomes true.
        /// </summary>
        bool _isAnonymous;
        string _actionsText;
        string _helpText;
        string _siteText;
        string _status;
        /// <summary>
        /// _locations holds only vessel entries and _siteLocations only site entries. GetLocations
        /// splits one server or cached list into these two.
        /// </summary>
        List<Locations> _locations;
        List<Locations> _siteLocations;
        Locations _locationSelecteItem;
        Locations _siteLocationSelecteItem;

        SafetyObservationLookupVisibility _safetyObservationLookupVisibility;
        List<ReportClassification> _typeOfIncidents;
        List<PotentialConsequence> _potentialConsequence;
        List<SafetyOperation> _safetyOperationDropdownList;
        List<SafetyUnsafeCondition> _unsafeConditionDropdownList;
        List<SafetyUnsafeAct> _unsafeActDropdownList;
        List<SafetyVesselTooltipLookUp> _vesselObservationToolTipList;
        List<SafetyOfficeTooltipLookUp> _officeObservationToolTipList;
        ReportClassification _selectedObservation;
        PotentialConsequence _selectedPotentialConsequence;
        /// <summary>
        /// Controls whether the potential-consequence choice applies. SaveSafetyConcernDetails
        /// sends the selected consequence's id only while this is true.
        /// </summary>
        bool _showPotentialConsequesces;
        /// <summary>
        /// Nullable so that an unanswered work-stopped question stays null. The value is sent to
        /// the server as it is, including null.
        /// </summary>
        bool? _isWorkStopped;
        bool _showToolTip;
        string _toolTipHeader;
        string _toolTipDetail;
        /// <summary>
        /// _safetyRules is the full list of rule icons offered for selection. _selectedSafetyRules
        /// is the subset whose ids are in RulesIds, built when step one is completed.
        /// </summary>
        List<IconLookUp> _safetyRules;
        List<IconLookUp> _selectedSafetyRules;
        /// <summary>
        /// Height of the grid that shows the selected rules. NavigateToNextStep picks it from the
        /// number of selected rules and the platform.
        /// </summary>
        int _safetyRulesGridHeight;
        /// <summary>
        /// Ids of the selected rules. SelectedIcon clears the list before adding, so tapping rules
        /// leaves at most one id here. The same list object is assigned to IncidentDetails.RuleIds
        /// and, when offline, turned into one VRule row per id.
        /// </summary>
        List<string> _rulesIds;
        string _observationTypeID;
        TypeOfIncidents _typeOfIncidentSelecteItem;
        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Used by ConvertToPDF to save a copy of each PDF it exports onto the device.
        /// </summary>
        IFileDownloader downloader;
        private readonly ISettingService _settingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly ICrewService _crewService;
        /// <summary>
        /// Fallback camera and gallery picker. GalleryAction does not use any result from
        /// OpenGallery; picked images are added only by PickDocumentFromGallery, the
        /// GalleryUploadEvent handler.
        /// </summary>
        private IMediaService _mediaService;
        DelegateCommand _submitCommand;
        DelegateCommand _CameraCommand;
        DelegateCommand _UploadCommand;
        DelegateCommand<string> _saveImageCommand;
        ImageSource _availablePreview;
        bool showImageEditor;
        DelegateCommand _photoDoneCommand;
        /// <summary>
        /// All attachments waiting to be submitted, from both cropped camera photos and gallery
        /// picks. It starts as an empty collection. ConvertToPDF turns its image bytes into PDF
        /// pages and refuses more than five items.
        /// </summary>
        ObservableCollection<DocumentUploadList> _docUploadList = new ObservableCollection<DocumentUploadList>();
        DelegateCommand<DocumentUploadList> _DeleteImageCommand;
        DelegateCommand<object> _ViewImageCommand;
        int _currentQuestion;
        DelegateCommand<string> _navigateToGuidanceCommand;
        /// <summary>
        /// The moment of the observation: the parsed date plus Time. It is meaningful only after
        /// ValidateStepOneForm succeeds, and SaveSafetyConcernDetails converts it to UTC for the
        /// server.
        /// </summary>
        DateTime newNextDate;
        /// <summary>
        /// NavigateToNextStep and NavigateToBackStep set all three step flags together, so one step
        /// is visible at a time. OpenScanner clears _stepThree while the image editor is open, and
        /// FinalizeCrop sets it again.
        /// </summary>
        bool _stepOne;
        /// <summary>
        /// True only when at least one vessel location was loaded on a fresh navigation.
        /// </summary>
        bool _showVesselList;
        bool _stepTwo;
        bool _stepThree;
        /// <summary>
        /// Step one needs at least one of these two to be true. For each one that is true, a vessel
        /// or site item must also be chosen.
        /// </summary>
        bool _isVesselSelected;
        bool _isSiteSelected;
        bool _showV_Rules;
        string _placeOfIncedent;
        /// <summary>
        /// Name of the last PDF built by ConvertToPDF. SaveSafetyConcernDetails reads it after the
        /// export for the attachment's FileName, so the export must run before the attachment is
        /// built.
        /// </summary>
        string AttachmentfileName;
        int _imageListHeight;
        /// <summary>
        /// Set from the optional "FromLogin" navigation parameter.
        /// </summary>
        bool _isFromLogin;
        DelegateCommand _nextTappedCommand;
        DelegateCommand _backTappedCommand;
        DelegateCommand<ReportClassification> _observationTypeTappedCommand;
        #endregion

        /// <summary>
        /// A4 page size in device-independent pixels (1/96 inch). 210 mm is about 793.7 DIP and 297
        /// mm is about 1122.5 DIP.
        /// </summary>
        public static readonly Telerik.Documents.Primitives.Size PageSize = new Telerik.Documents.Primitives.Size(Unit.MmToDip(210d), Unit.MmToDip(297d));
        /// <summary>
        /// A 10 mm margin on every side, which is about 37.8 DIP.
        /// </summary>
        public static readonly Telerik.Documents.Primitives.Thickness Margins = new Telerik.Documents.Primitives.Thickness(Unit.MmToDip(10d));
        /// <summary>
        /// This is the drawable area inside the margins, about 718.1 x 1046.9 DIP. Each photo is
        /// scaled into this box on its own page.
        /// </summary>
        public static readonly Telerik.Documents.Primitives.Size RemainingPageSize = new Telerik.Documents.Primitives.Size(PageSize.Width - Margins.Left - Margins.Right, PageSize.Height - Margins.Top - Margins.Bottom);

        #region PublicVariables

        public DateTime NewNextDate
        {
            get
            {
                return newNextDate;
            }
            set
            {
                SetProperty(ref newNextDate, value);
            }
        }

        public bool StepOne
        {
            get
            {
                return _stepOne;
            }
            set
            {
                SetProperty(ref _stepOne, value);
            }
        }

        public bool ShowVesselList
        {
            get
            {
                return _showVesselList;
            }
            set
            {
                SetProperty(ref _showVesselList, value);
            }
        }
        public bool StepTwo
        {
            get
            {
                return _stepTwo;
            }
            set
            {
                SetProperty(ref _stepTwo, value);
            }
        }
        public bool StepThree
        {
            get
            {
                return _stepThree;
            }
            set
            {
                SetProperty(ref _stepThree, value);
            }
        }
        public bool IsVesselSelected
        {
            get
            {
                return _isVesselSelected;
            }
            set
            {
                SetProperty(ref _isVesselSelected, value);
            }
        }
        public bool IsSiteSelected
        {
            get
            {
                return _isSiteSelected;
            }
            set
            {
                SetProperty(ref _isSiteSelected, value);
            }
        }
        public bool ShowV_Rules
        {
            get
            {
                return _showV_Rules;
            }
            set
            {
                SetProperty(ref _showV_Rules, value);
            }
        }

        /// <summary>
        /// ValidateStepOneForm sets this to the chosen location's description once step one passes,
        /// so it shows the place from the last successful validation.
        /// </summary>
        public string PlaceOfIncedent
        {
            get
            {
                return _placeOfIncedent;
            }
            set
            {
                SetProperty(ref _placeOfIncedent, value);
            }
        }

        /// <summary>
        /// The setter raises a change notification only when the whole collection is replaced, and
        /// PickDocumentFromGallery replaces it only when it is null. The collection reports its own
        /// adds and removes.
        /// </summary>
        public ObservableCollection<DocumentUploadList> DocUploadList
        {
            get { return _docUploadList; }
            set
            {
                SetProperty(ref _docUploadList, value);
            }
        }

        public int ImageListHeight
        {
            get { return _imageListHeight; }
            set { SetProperty(ref _imageListHeight, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The security, exception and navigation services are passed to the base class. The rest
        /// are kept for dialogs, events, local caching, app settings, media capture and saving
        /// files.
        /// </summary>
        public ReportSafetyConcernPageViewModel(ISecurityService security, IPageDialogService pageDialogService,
            IExceptionService ex, IEventAggregator eventAggregator, INavigationService navigationService,
            IMediaService mediaService, IFileDownloader fileDownloader, ISettingService setting, IAppSettings appSettings) : base(ex, security, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _settingService = setting;
            _appSettings = appSettings;
            _mediaService = mediaService;
            downloader = fileDownloader;
        }
        #endregion
        public TimeSpan Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }
        /// <summary>
        /// SubmitCommand observes this property, so every change re-evaluates whether Submit is
        /// enabled. ValidateStepOneForm also writes the canonical date text back here.
        /// </summary>
        public string IncidentDate
        {
            get { return _incidentDate; }
            set { SetProperty(ref _incidentDate, value); }
        }
        /// <summary>
        /// SubmitCommand observes this text, and ValidateStepTwo passes it to IsEntryTextValid.
        /// Step two itself does not reject it when it is blank.
        /// </summary>
        public string ObservationsText
        {
            get { return _observationsText; }
            set { SetProperty(ref _observationsText, value); }
        }
        /// <summary>
        /// SetObservationType writes the fixed English labels "Unsafe Act" or "Unsafe Condition"
        /// here. Other types leave the previous label in place.
        /// </summary>
        public string ObserveDropdownLabel
        {
            get { return _observeDropdownLabel; }
            set { SetProperty(ref _observeDropdownLabel, value); }
        }
        public List<SafetyOperation> ObserveDropDownList
        {
            get { return _observeDropDownList; }
            set { SetProperty(ref _observeDropDownList, value); }
        }
        public SafetyUnsafeAct SelectedUnsafeActDropDown
        {
            get { return _selectedUnsafeActDropDown; }
            set { SetProperty(ref _selectedUnsafeActDropDown, value); }
        }
        public SafetyUnsafeCondition SelectedUnsafeConditionDropDown
        {
            get { return _selectedUnsafeConditionDropDown; }
            set { SetProperty(ref _selectedUnsafeConditionDropDown, value); }
        }
        /// <summary>
        /// Its Identifier is sent as OperationId, or null when nothing is selected.
        /// </summary>
        public SafetyOperation SelectedOperationDropDown
        {
            get { return _selectedOperationDropDown; }
            set { SetProperty(ref _selectedOperationDropDown, value); }
        }
        public string OperationDropdownLabel
        {
            get { return _operationDropdownLabel; }
            set { SetProperty(ref _operationDropdownLabel, value); }
        }
        /// <summary>
        /// These two flags decide which selection becomes ActionId: the unsafe-act selection when
        /// the first is true, otherwise the unsafe-condition selection when the second is true.
        /// </summary>
        public bool IsUnsafeActDropdownVisible
        {
            get { return _isUnsafeActDropdownVisible; }
            set { SetProperty(ref _isUnsafeActDropdownVisible, value); }
        }
        public bool IsUnsafeConditionDropdownVisible
        {
            get { return _isUnsafeConditionDropdownVisible; }
            set { SetProperty(ref _isUnsafeConditionDropdownVisible, value); }
        }
        public bool IsOperationDropdownVisible
        {
            get { return _isOperationDropdownVisible; }
            set { SetProperty(ref _isOperationDropdownVisible, value); }
        }
        public bool IsAnonymous
        {
            get { return _isAnonymous; }
            set { SetProperty(ref _isAnonymous, value); }
        }
        public string ActionsText
        {
            get { return _actionsText; }
            set { SetProperty(ref _actionsText, value); }
        }
        public string HelpText
        {
            get { return _helpText; }
            set { SetProperty(ref _helpText, value); }
        }
        public string SiteText
        {
            get { return _siteText; }
            set { SetProperty(ref _siteText, value); }
        }
        public string IncidentStatus
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        /// <summary>
        /// Holds only vessel-type entries. ShowVesselList is derived from it after loading.
        /// </summary>
        public List<Locations> Locations
        {
            get { return _locations; }
            set { SetProperty(ref _locations, value); }
        }
        /// <summary>
        /// The chosen vessel. When it is set, it decides PlaceOfIncedent in step one and makes
        /// submission look up vessel-specific report and classification ids.
        /// </summary>
        public Locations LocationsSelectedItem
        {
            get { return _locationSelecteItem; }
            set { SetProperty(ref _locationSelecteItem, value); }
        }
        public List<Locations> SiteLocations
        {
            get { return _siteLocations; }
            set { SetProperty(ref _siteLocations, value); }
        }
        /// <summary>
        /// The chosen site. It is applied after the vessel when the Place is built, so its
        /// LocationType and VesselId win when both are set.
        /// </summary>
        public Locations SiteLocationSelecteItem
        {
            get { return _siteLocationSelecteItem; }
            set { SetProperty(ref _siteLocationSelecteItem, value); }
        }
        /// <summary>
        /// Its ShowPotentialConsequences and ShowUnSafeActOrCondition flags gate the extra choices
        /// in SetObservationType. A new instance is created on every fresh navigation.
        /// </summary>
        public SafetyObservationLookupVisibility SafetyObservationLookupVisibility
        {
            get { return _safetyObservationLookupVisibility; }
            set { SetProperty(ref _safetyObservationLookupVisibility, value); }
        }
        /// <summary>
        /// The selectable observation types. SetObservationType flips IsSelected on these items, so
        /// they carry both the data and the selection state.
        /// </summary>
        public List<ReportClassification> TypeOfIncidents
        {
            get { return _typeOfIncidents; }
            set { SetProperty(ref _typeOfIncidents, value); }
        }
        public List<PotentialConsequence> PotentialConsequence
        {
            get { return _potentialConsequence; }
            set { SetProperty(ref _potentialConsequence, value); }
        }
        public List<SafetyOperation> SafetyOperationDropdownList
        {
            get { return _safetyOperationDropdownList; }
            set { SetProperty(ref _safetyOperationDropdownList, value); }
        }
        public List<SafetyUnsafeCondition> UnsafeConditionDropdownList
        {
            get { return _unsafeConditionDropdownList; }
            set { SetProperty(ref _unsafeConditionDropdownList, value); }
        }
        public List<SafetyUnsafeAct> UnsafeActDropdownList
        {
            get { return _unsafeActDropdownList; }
            set { SetProperty(ref _unsafeActDropdownList, value); }
        }

        public List<SafetyVesselTooltipLookUp> VesselObservationToolTipList
        {
            get { return _vesselObservationToolTipList; }
            set { SetProperty(ref _vesselObservationToolTipList, value); }
        }

        public List<SafetyOfficeTooltipLookUp> OfficeObservationToolTipList
        {
            get { return _officeObservationToolTipList; }
            set { SetProperty(ref _officeObservationToolTipList, value); }
        }

        /// <summary>
        /// Required to leave step one. Its ReportTypeId and Id are sent, but for a vessel location
        /// they are replaced by the entries matched on its Name.
        /// </summary>
        public ReportClassification SelectedObservation
        {
            get { return _selectedObservation; }
            set { SetProperty(ref _selectedObservation, value); }
        }
        public PotentialConsequence SelectedPotentialConsequence
        {
            get { return _selectedPotentialConsequence; }
            set { SetProperty(ref _selectedPotentialConsequence, value); }
        }
        public bool ShowPotentialConsequesces
        {
            get { return _showPotentialConsequesces; }
            set { SetProperty(ref _showPotentialConsequesces, value); }
        }
        public bool? IsWorkStopped
        {
            get { return _isWorkStopped; }
            set { SetProperty(ref _isWorkStopped, value); }
        }
        public bool ShowToolTip
        {
            get { return _showToolTip; }
            set { SetProperty(ref _showToolTip, value); }
        }
        public string ToolTipHeader
        {
            get { return _toolTipHeader; }
            set { SetProperty(ref _toolTipHeader, value); }
        }
        public string ToolTipDetail
        {
            get { return _toolTipDetail; }
            set { SetProperty(ref _toolTipDetail, value); }
        }

        /// <summary>
        /// Loaded from the server or from the cache. While it holds any rules, step one cannot be
        /// completed until one of them is selected.
        /// </summary>
        public List<IconLookUp> SafetyRules
        {
            get { return _safetyRules; }
            set { SetProperty(ref _safetyRules, value); }
        }

        public List<IconLookUp> SelectedSafetyRules
        {
            get { return _selectedSafetyRules; }
            set { SetProperty(ref _selectedSafetyRules, value); }
        }

        public string ObservationTypeID
        {
            get { return _observationTypeID; }
            set { SetProperty(ref _observationTypeID, value); }
        }

        public int SafetyRulesGridHeight
        {
            get { return _safetyRulesGridHeight; }
            set { SetProperty(ref _safetyRulesGridHeight, value); }
        }

        public List<string> RulesIds
        {
            get { return _rulesIds; }
            set { SetProperty(ref _rulesIds, value); }
        }
        /// <summary>
        /// The image shown for editing or preview. It is set from the camera plugin's stream, from
        /// CameraCapture, and from the saved crop file in FinalizeCrop.
        /// </summary>
        public ImageSource AvailablePreview
        {
            get { return _availablePreview; }
            set { SetProperty(ref _availablePreview, value); }
        }

        /// <summary>
        /// OpenScanner and CameraCapture open the editor when an image is available. FinalizeCrop
        /// closes it, and so does every arrival at the page.
        /// </summary>
        public bool ShowImageEditor
        {
            get => showImageEditor;
            set => SetProperty(ref showImageEditor, value);
        }

        public bool IsFromLogin
        {
            get => _isFromLogin;
            set { SetProperty(ref _isFromLogin, value); }
        }

        /// <summary>
        /// These three are plain auto-properties with private setters, so assigning them does not
        /// go through SetProperty.
        /// </summary>
        public bool IsCameraPreviewVisible { get; private set; }
        public bool IsImagePreviewVisible { get; private set; }
        public bool IsGalleryVisible { get; private set; }
        /// <summary>
        /// Only its Id is used, as IncidentTypeId in the submitted details. It is null when nothing
        /// is selected.
        /// </summary>
        public TypeOfIncidents TypeOfIncidentSelectedItem
        {
            get => _typeOfIncidentSelecteItem;
            set
            {
                SetProperty(ref _typeOfIncidentSelecteItem, value);
            }

        }
        #region DelegateCommands
        /// <summary>
        /// Disabled while Busy. Busy is observed, so the enabled state updates whenever it changes.
        /// </summary>
        public DelegateCommand CloseStatusCommand => _closeStatusCommand ?? (_closeStatusCommand = new DelegateCommand(async () => await CloseStatusCommandAction(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Runs AnonymousToggle after the switch changes, and is disabled while Busy.
        /// </summary>
        public DelegateCommand AnonymousSwitchToggleCommand => _anonymousSwitchToggleCommand ?? (_anonymousSwitchToggleCommand = new DelegateCommand(async () => await AnonymousToggle(), () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// No CanExecute is given, so rule taps are accepted even while Busy.
        /// </summary>
        public DelegateCommand<IconLookUp> SelectedRuleTapCommand => _selectedRuleTapCommand ?? (_selectedRuleTapCommand = new DelegateCommand<IconLookUp>(icon => SelectedIcon(icon)));

        public DelegateCommand<string> SelectedInfoTooltipTapCommand => _selectedInfoTooltipTapCommand ?? (_selectedInfoTooltipTapCommand = new DelegateCommand<string>(id => ShowInfoTooltip(id)));

        public DelegateCommand CloseTooltipTapCommand => _closeTooltipTapCommand ?? (_closeTooltipTapCommand = new DelegateCommand(() => CloseToolTip()));

        /// <summary>
        /// OpenScanner sets and clears Busy itself. The command has no CanExecute of its own.
        /// </summary>
        public DelegateCommand CameraCommand => _CameraCommand ?? (_CameraCommand = new DelegateCommand(async () => await OpenScanner()));

        /// <summary>
        /// Opens the gallery picker. The selected images are added later by
        /// PickDocumentFromGallery.
        /// </summary>
        public DelegateCommand UploadCommand => _UploadCommand ?? (_UploadCommand = new DelegateCommand(async () => await GalleryAction()));

        public DelegateCommand<string> NavigateToGuidanceCommand => _navigateToGuidanceCommand ?? (_navigateToGuidanceCommand = new DelegateCommand<string>(pageName => NavigateToGuidance(pageName)));

        /// <summary>
        /// Receives a file path from the bound view and passes it to FinalizeCrop. An empty or
        /// blank path adds nothing.
        /// </summary>
        public DelegateCommand<string> SaveImageCommand => _saveImageCommand ?? (_saveImageCommand = new DelegateCommand<string>(filepath => FinalizeCrop(filepath)));

        /// <summary>
        /// Busy is observed, but no CanExecute delegate is supplied, so the command stays enabled
        /// while Busy.
        /// </summary>
        public DelegateCommand NextTappedCommand => _nextTappedCommand ?? (_nextTappedCommand = new DelegateCommand(() => NavigateToNextStep()).ObservesProperty(() => Busy));

        public DelegateCommand BackTappedCommand => _backTappedCommand ?? (_backTappedCommand = new DelegateCommand(() => NavigateToBackStep()).ObservesProperty(() => Busy));

        /// <summary>
        /// Toggles the tapped type through SetObservationType. Like NextTappedCommand, it observes
        /// Busy without a CanExecute delegate.
        /// </summary>
        public DelegateCommand<ReportClassification> ObservationTypeTappedCommand => _observationTypeTappedCommand ?? (_observationTypeTappedCommand = new DelegateCommand<ReportClassification>(observation => SetObservationType(observation)).ObservesProperty(() => Busy));

        public DelegateCommand SubmitCommand
        {
            get
            {
                // Submit is enabled only when not busy and when date, observation and action text
                // are all non-blank. Each ObservesProperty re-evaluates this whenever one of those
                // properties changes.
                return _submitCommand ?? (_submitCommand = new DelegateCommand(async () => await SaveSafetyConcernDetails(),
                () => !Busy && !string.IsNullOrWhiteSpace(IncidentDate) && !string.IsNullOrWhiteSpace(ObservationsText) && !string.IsNullOrWhiteSpace(ActionsText)).ObservesProperty(() => Busy).ObservesProperty(() => IncidentDate)
                .ObservesProperty(() => ObservationsText).ObservesProperty(() => ActionsText));
            }
        }
        /// <summary>
        /// The command re-evaluates whenever Busy or AllowNavigation changes.
        /// </summary>
        public DelegateCommand PhotoDoneCommand =>
              _photoDoneCommand ?? (_photoDoneCommand = new DelegateCommand(async () => await PhotoDoneAction(),
                () => !Busy).ObservesProperty(() => Busy).ObservesCanExecute(() => AllowNavigation));
        /// <summary>
        /// Each attachment item is given this command as its DeleteImage, so the item can pass
        /// itself as the parameter to remove.
        /// </summary>
        public DelegateCommand<DocumentUploadList> DeleteImageCommand => _DeleteImageCommand ?? (_DeleteImageCommand = new DelegateCommand<DocumentUploadList>(obj => DeleteImageAction(obj)));

        #endregion

        #region Methods
        /// <summary>
        /// Triggers when Navigation begins,
        /// Initiates methods responsible for fetching
        /// essential data for generating safety concern report AND
        /// Sets Default values for UI.
        /// </summary>
        /// <param name="parameters"></param>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // Any exception that reaches the catch below is discarded. Because this method is
            // async void, the navigation service cannot observe when it completes or whether it
            // fails.
            base.OnNavigatingTo(parameters);
            try
            {
                // "FromLogin" is optional. When it is absent, IsFromLogin keeps its previous
                // value.
                if (parameters.ContainsKey("FromLogin"))
                {
                    IsFromLogin = parameters.GetValue<bool>("FromLogin");
                }
                // Both are reset on every arrival, including a return from a child page, so the
                // image editor is never left open after navigating back.
                ObservationTypeID = "0";
                ShowImageEditor = false;
                // The keys are passed on every arrival, not only on a fresh navigation, so the
                // texts are requested again after returning from a child page.
                List<string> keys = new List<string>()
                {
                    "GuidanceOnWhatToReport","WhatDidYouObserveQuestion","ReportObservationAnonymouslyQuestion","DateOfIncident","TimeOfIncident","PlaceOfObservation",
                    "Vessel","Site","ThereAreNoVessel","WasWorkStoppedQuestion","Yes","No","SelectCategoryForObservation","Next","SelectedCategoryForObservation","WhatQuestion","EnterYourObservation",
                    "ActionQuestion","WhatImmediateActionSecureLocation","HelpQuestion","HelpLongerTermSolutionsAreaSafe","HelpSolutionNeed","Back","AddAttachmentWithoutPlus","AddPhotosObservation",
                    "TakeAphoto","SafetyIssuesObservedStoppedQuestion","Free","ReportSafetyObservationPageTitle","Undo","Reset","Crop","Apply","Save","Addmore","PotentialConsequence","ObservationDate","Done","ApplyFilter","TypeOfSafetyObservation","UploadFromGallery","Submit"
                };
                SetSelectedLanguageByKey(keys);

                // Unsubscribing before subscribing keeps exactly one handler per event, even when
                // the page is navigated to more than once.
                _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(PickDocumentFromGallery);
                _eventAggregator.GetEvent<GalleryUploadEvent>().Subscribe(PickDocumentFromGallery);
                _eventAggregator.GetEvent<CameraCaptureEvent>().Unsubscribe(CameraCapture);
                _eventAggregator.GetEvent<CameraCaptureEvent>().Subscribe(CameraCapture);

                // The form is initialised only on a fresh navigation. Returning to this page from
                // a child page, such as guidance, keeps whatever the user has already entered.
                if (parameters.GetNavigationMode() == NavigationMode.New)
                {
                    StepOne = true;
                    // A fresh empty list must exist before any rule is tapped, because
                    // SelectedIcon calls Clear on it and NavigateToNextStep reads its Count.
                    RulesIds = new List<string>();
                    // The default date is written as dd/MM/yyyy, so it must be one of the formats
                    // that ValidateStepOneForm accepts.
                    IncidentDate = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    // Time starts at the current time of day. It passes the future-time check in
                    // ValidateStepOneForm, because validation happens later.
                    Time = DateTime.Now.TimeOfDay;
                    // These loaders run one after another. Each one sets Busy and AllowNavigation
                    // and clears them again when it finishes.
                    await GetLocations();
                    await GetTypeofObservations();
                    await GetSafetyRulesIcon();
                    await GetPotentialConsequences();
                    // GetSafetyLookUpData runs last. When online it only starts background tasks
                    // and returns at once, so the lines after it run before those lookups finish.
                    await GetSafetyLookUpData();
                    // The vessel list is shown only when at least one vessel location was loaded.
                    ShowVesselList = Locations != null && Locations.Count > 0;
                    SafetyObservationLookupVisibility = new SafetyObservationLookupVisibility();
                }
            }
            catch (Exception)
            {
            }
        }

        async Task SetDropDownVisibility()
        {
            SafetyObservationDropdownVisibilty dropdownVisibilty;
            await InvokeAsync(() => _crewService.GetSafetyObservationDropdownVisibility(GetCurrentCancellationToken()), result =>
            {
                dropdownVisibilty = result;
            });
        }
        /// <summary>
        /// Loads the five dropdown and tooltip lookups that the later steps use.
        /// </summary>
        async Task GetSafetyLookUpData()
        {
            try
            {
                if (IsConnectionEnabled)
                {
                    // The five lookups are started in the background and are not awaited, so
                    // navigation is not held up waiting for them. The surrounding catch only
                    // covers starting these tasks. The properties are assigned whenever each task
                    // completes.
                    _ = Task.Run(async () =>
                    {
                        // Each of the five tasks has the same shape. It starts from a local
                        // default list, makes a service call whose callback replaces that list,
                        // and then checks that the result is non-empty before assigning the
                        // property and writing the cache.
                        List<SafetyOperation> operationlist = new List<SafetyOperation>();
                        await InvokeAsync(() => Security.GetSafetyOperation(GetCurrentCancellationToken(), "NMOP"), result =>
                        {
                            operationlist = result;
                        });
                        // A null or empty server result leaves both the property and the local
                        // cache untouched.
                        if (operationlist != null && operationlist.Any())
                        {
                            // This property is assigned on a thread-pool thread from Task.Run, not
                            // on the thread that called this method.
                            SafetyOperationDropdownList = operationlist;
                            await _settingService.SaveSafetyOperations(operationlist);
                        }
                    });

                    _ = Task.Run(async () =>
                     {
                         List<SafetyUnsafeAct> unsafeActlist = new List<SafetyUnsafeAct>();
                         await InvokeAsync(() => Security.GetUnsafeAct(GetCurrentCancellationToken(), "DCSA"), result =>
                         {
                             unsafeActlist = result;
                         });
                         if (unsafeActlist != null && unsafeActlist.Any())
                         {
                             UnsafeActDropdownList = unsafeActlist;
                             await _settingService.SaveSafetyUnsafeAct(unsafeActlist);
                         }
                     });

                    _ = Task.Run(async () =>
                    {
                        List<SafetyUnsafeCondition> unsafeCondition = new List<SafetyUnsafeCondition>();
                        await InvokeAsync(() => Security.GetUnsafeCondition(GetCurrentCancellationToken(), "DASC"), result =>
                        {
                            unsafeCondition = result;
                        });
                        if (unsafeCondition != null && unsafeCondition.Any())
                        {
                            UnsafeConditionDropdownList = unsafeCondition;
                            await _settingService.SaveSafetyUnsafeCondition(unsafeCondition);
                        }
                    });

                    _ = Task.Run(async () =>
                    {
                        List<SafetyVesselTooltipLookUp> vesseltooltiplist = new List<SafetyVesselTooltipLookUp>();
                        await InvokeAsync(() => Security.GetVesselObservationTooltip(GetCurrentCancellationToken()), result =>
                        {
                            vesseltooltiplist = result;
                        });
                        if (vesseltooltiplist != null && vesseltooltiplist.Any())
                        {
                            VesselObservationToolTipList = vesseltooltiplist;
                            await _settingService.SaveSafetyVesselToolTip(vesseltooltiplist);
                        }
                    });
                    _ = Task.Run(async () =>
                    {
                        List<SafetyOfficeTooltipLookUp> officetooltiplist = new List<SafetyOfficeTooltipLookUp>();
                        await InvokeAsync(() => Security.GetOfficeObservationTooltip(GetCurrentCancellationToken()), result =>
                        {
                            officetooltiplist = result;
                        });
                        if (officetooltiplist != null && officetooltiplist.Any())
                        {
                            OfficeObservationToolTipList = officetooltiplist;
                            await _settingService.SaveSafetyOfficeToolTip(officetooltiplist);
                        }
                    });
                }
                else
                {
                    // When offline, the lists last cached by the online branch are used instead.
                    SafetyOperationDropdownList = await _settingService.GetAllSafetyOperation();
                    UnsafeActDropdownList = await _settingService.GetAllSafetyUnsafeAct();
                    UnsafeConditionDropdownList = await _settingService.GetAllSafetyUnsafeCondition();
                    VesselObservationToolTipList = await _settingService.GetAllSafetyVesselTooltipLookUp();
                    OfficeObservationToolTipList = await _settingService.GetAllSafetyOfficeTooltipLookUp();
                }
            }
            catch (Exception)
            {
            }
        }

        async void DeleteImageAction(DocumentUploadList param)
        {
            // A null item is ignored. Removing an item that is not in the collection leaves it
            // unchanged, because Remove just returns false.
            if (param != null)
            {
                // The collection is observable, so removing an item already updates the view. The
                // extra notification also refreshes anything bound to the property itself.
                DocUploadList.Remove(param);
                RaisePropertyChanged("DocUploadList");
            }
        }

        async void NavigateToGuidance(string pageName)
        {
            // The guidance page receives the page name from the command parameter and a fixed
            // English title.
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("pageName", pageName);
            parameters.Add("PageTitle", "Safety Observation Guidance");
            await Navigation.NavigateAsync("CmsContentDetailsPage", parameters);
        }

        private void FinalizeCrop(string filepath)
        {
            // The preview flags change even when the path is blank. In that case the editor stays
            // open and nothing is added.
            IsCameraPreviewVisible = false;
            IsImagePreviewVisible = true;
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                var fileName = filepath;
                // Only the file-name part is kept as DocumentName. The full path is kept as
                // FilePath and is the path that is read.
                var FileName = Path.GetFileName(fileName);
                FileInfo info = new FileInfo(FileName);
                // The whole image is read into memory. The same byte array backs ImageBytes, which
                // is used for the PDF, and DocImageSource, whose factory builds a new MemoryStream
                // each time the image is loaded.
                byte[] byteArray = File.ReadAllBytes(fileName);
                AvailablePreview = ImageSource.FromFile(fileName);
                DocUploadList.Add(new DocumentUploadList()
                {
                    DocumentName = FileName,
                    FilePath = fileName,
                    ImageBytes = byteArray,
                    DeleteImage = DeleteImageCommand,
                    DocImageSource = ImageSource.FromStream(() => { return new MemoryStream(byteArray); }),
                    FileImageSource = AvailablePreview,
                    IsFromScanbot = true,
                });
                ShowImageEditor = false;
                // This returns to step three, which OpenScanner hid while the editor was open.
                StepThree = true;
            }
        }

        private async Task PhotoDoneAction()
        {
            // Nothing changes once the session has ended. Otherwise the camera preview is shown
            // and the image preview and gallery are hidden.
            if (App.IsSessionOut)
                return;
            IsCameraPreviewVisible = true;
            IsImagePreviewVisible = false;
            IsGalleryVisible = false;
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            // Unsubscribing here stops camera and gallery events published while another page is
            // on top from reaching this view model. OnNavigatingTo subscribes again on return.
            base.OnNavigatedFrom(parameters);
            _eventAggregator.GetEvent<GalleryUploadEvent>().Unsubscribe(PickDocumentFromGallery);
            _eventAggregator.GetEvent<CameraCaptureEvent>().Unsubscribe(CameraCapture);
        }

        private async void PickDocumentFromGallery(List<MediaModel> images)
        {
            // This return happens before the try, so the finally below does not run and Busy keeps
            // its current value.
            if (App.IsSessionOut)
                return;
            try
            {
                IsCameraPreviewVisible = false;
                IsImagePreviewVisible = false;
                IsGalleryVisible = false;
                if (DocUploadList == null)
                    DocUploadList = new ObservableCollection<DocumentUploadList>();
                // A null image list adds nothing, but the finally still clears Busy.
                if (images != null)
                    foreach (var file in images)
                    {
                        // Gallery picks are de-duplicated by file name against earlier gallery
                        // picks only. Cropped camera photos never block a gallery file with the
                        // same name.
                        DocumentUploadList fileExist = DocUploadList.Where(f => f.FileName == file.FileName && f.IsFromScanbot == false).FirstOrDefault();
                        DocumentUploadList doc = null;
                        if (fileExist == null)
                        {
                            doc = new DocumentUploadList();
                            doc.DocumentName = file.FileName;
                            doc.FilePath = file.FilePath;
                            doc.ImageBytes = file.ImageBytes;
                            doc.DeleteImage = DeleteImageCommand;
                            // The lambda captures this iteration's file, so each item's image
                            // source reads that file's own bytes. A new stream is created each
                            // time the source is loaded.
                            doc.DocImageSource = ImageSource.FromStream(() => { return new MemoryStream(file.ImageBytes); });
                            doc.FileImageSource = file.FileSource;
                            // The flag is copied from the picked media item rather than forced to
                            // false, so it follows that item's value.
                            doc.IsFromScanbot = file.IsFromScanbot;
                            DocUploadList.Add(doc);
                        }
                        doc = null;
                    }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Busy is cleared even if building an item throws.
                Busy = false;
            }
        }

        private void CameraCapture(List<MediaModel> obj)
        {
            // A null or empty list is ignored. The image is not added to DocUploadList here; an
            // item is added only when FinalizeCrop receives a saved file path.
            if (obj != null && obj.Any())
            {
                // Only the first captured image is previewed, and the editor is opened for it.
                AvailablePreview = obj.FirstOrDefault().FileSource;
                ShowImageEditor = true;
            }
        }
        async Task GetSafetyRulesIcon()
        {
            try
            {
                if (IsConnectionEnabled)
                {
                    // The offline branch returns before the reset at the end of this method. In
                    // that case AllowNavigation and Busy keep the values they had before the call.
                    AllowNavigation = false;
                    // AllowNavigation is turned off and Busy on for the request. Both are restored
                    // at the end of the method, after success or after a caught error.
                    Busy = true;
                    List<IconLookUp> safetyRules = new List<IconLookUp>();
                    // Unlike the lookups in GetSafetyLookUpData, this request passes no
                    // cancellation token.
                    await InvokeAsync(() => Security.GetSafetyRules(), res =>
                        {
                            safetyRules = res;
                        });
                    // The server result is assigned even when it is empty. Only a non-empty result
                    // overwrites the local cache.
                    SafetyRules = safetyRules;

                    if (safetyRules != null && safetyRules.Any())
                    {
                        await _settingService.SaveVRules(safetyRules);
                    }
                }
                else
                {
                    SafetyRules = await _settingService.GetAllVRules();
                    return;
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is true only while the error is being reported.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            // Status is cleared after each online load. The same three resets end GetLocations,
            // GetTypeofObservations and GetPotentialConsequences.
            Status = "";
        }

        private void SetObservationType(ReportClassification classification)
        {
            // Tapping the selected type clears it, because the first condition fails for an item
            // that is already selected. Tapping another type selects that one and clears all the
            // others. SelectedObservation is not reset when a type is deselected.
            foreach (ReportClassification type in TypeOfIncidents)
            {
                if (classification == type && !type.IsSelected)
                {
                    type.IsSelected = true;
                    SelectedObservation = classification;
                }
                else
                {
                    type.IsSelected = false;
                }
            }

            // This is a substring test on the literal string: any name contained in "positive
            // observation", such as "positive", counts as positive. Potential consequences are
            // shown only for other types, and only when the lookup visibility allows them.
            if (!string.IsNullOrWhiteSpace(classification.Name) && !("positive observation").Contains(classification.Name.ToLower()) && SafetyObservationLookupVisibility.ShowPotentialConsequences)
            {
                ShowPotentialConsequesces = true;
            }
            else
            {
                ShowPotentialConsequesces = false;
            }

            // The same substring rule applies here: a name contained in "unsafe act" picks the
            // unsafe-act dropdown. If no branch matches, both dropdown flags keep their previous
            // values.
            if (!string.IsNullOrWhiteSpace(classification.Name) && "unsafe act".Contains(classification.Name.ToLower()) && SafetyObservationLookupVisibility.ShowUnSafeActOrCondition)
            {
                // For example, a type named "Unsafe Act" lowercases to "unsafe act" and matches
                // here. Because it is not contained in "positive observation", it also turns
                // potential consequences on when they are allowed.
                ObserveDropdownLabel = "Unsafe Act";
                IsUnsafeActDropdownVisible = true;
                IsUnsafeConditionDropdownVisible = false;
            }
            else if (!string.IsNullOrWhiteSpace(classification.Name) && "unsafe condition".Contains(classification.Name.ToLower()) && SafetyObservationLookupVisibility.ShowUnSafeActOrCondition)
            {
                // For example, "Unsafe Condition" lowercases to "unsafe condition". It fails the
                // unsafe-act test, because the shorter string "unsafe act" does not contain it,
                // and it matches here.
                ObserveDropdownLabel = "Unsafe Condition";
                IsUnsafeActDropdownVisible = false;
                IsUnsafeConditionDropdownVisible = true;
            }
            else if (!string.IsNullOrWhiteSpace(classification.Name) && ("positive observation").Contains(classification.Name.ToLower()))
            {
                // A positive type hides both dropdowns but does not reset their selections.
                // ActionId is still sent as null, because both flags are false.
                IsUnsafeActDropdownVisible = false;
                IsUnsafeConditionDropdownVisible = false;
            }
        }

        private async void NavigateToNextStep()
        {
            // Only steps one and two can move forward. On step three this method does nothing.
            if (StepOne)
            {
                bool isSuccess = await ValidateStepOneForm();
                if (isSuccess)
                {
                    // A rule selection is required only when rules were actually loaded. With no
                    // rules available, step one can be completed without one.
                    if ((RulesIds.Count <= 0 && (SafetyRules != null && SafetyRules.Count > 0)))
                    {
                        await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please select Violated V.Rules", SeafarerResources.ButtonOk);
                        return;
                    }

                    if (StepOne)
                    {
                        if (SafetyRules != null)
                        {
                            // SelectedSafetyRules keeps the original order of SafetyRules, not the
                            // order in which rules were tapped.
                            SelectedSafetyRules = SafetyRules.Where(x => RulesIds.Contains(x.Id)).ToList();
                        }

                        // Through SelectedIcon, RulesIds holds at most one id, so this list
                        // normally has a single item and the first band applies.
                        if (SelectedSafetyRules != null && SelectedSafetyRules.Any())
                        {
                            // The grid grows in bands of four rules: up to 4, up to 8, and up to
                            // 12, with a different height on Android. Above 12 rules, the previous
                            // height stays in place.
                            if (SelectedSafetyRules.Count <= 4)
                            {
                                // For example, one selected rule gives 50 on Android and 80 on any
                                // other platform, and nine rules would give 150 and 160.
                                SafetyRulesGridHeight = Device.RuntimePlatform == "Android" ? 50 : 80;
                            }
                            else if (SelectedSafetyRules.Count <= 8)
                            {
                                SafetyRulesGridHeight = Device.RuntimePlatform == "Android" ? 100 : 110;
                            }
                            else if (SelectedSafetyRules.Count <= 12)
                            {
                                SafetyRulesGridHeight = Device.RuntimePlatform == "Android" ? 150 : 160;
                            }
                        }

                        StepOne = false;
                        StepTwo = true;
                        StepThree = false;
                    }
                }
            }
            else if (StepTwo)
            {
                // Step two has its own validation. Success only reveals step three; no further
                // state is built.
                bool isSuccess = await ValidateStepTwo();
                if (isSuccess)
                {
                    StepOne = false;
                    StepTwo = false;
                    StepThree = true;
                }
            }
        }

        private async Task<bool> ValidateStepOneForm()
        {
            // An ended session fails validation silently, with no dialog.
            if (App.IsSessionOut)
                return false;
            // The checks run in a fixed order, and the first failure shows one alert and returns
            // false: observation type, date text, year, future day, future time, place choice,
            // vessel, then site.
            if (SelectedObservation == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "please select What did you observe ?", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // Day and month may have one or two digits, and the year two or four. For example,
            // "5/3/24" parses. The invariant culture is used, so '/' is matched literally and
            // two-digit years are mapped by its calendar.
            var formats = new[] { "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
            DateTime NewDate;
            // TryParseExact returns false for null or for any text that matches none of the
            // patterns, such as text using dots instead of slashes. The else branch below handles
            // that case.
            bool isValidIncidentDate = DateTime.TryParseExact(IncidentDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out NewDate);
            if (!string.IsNullOrWhiteSpace(IncidentDate) && isValidIncidentDate)
            {
                // Dates before year 1753 are rejected with the same message as an unparseable
                // date.
                if (NewDate.Year >= 1753)
                {
                    // The parsed date is combined with the picked time of day, and the date text
                    // is then rewritten in canonical form. For example, "5/3/24" becomes
                    // "05/03/2024".
                    NewNextDate = NewDate.Date + Time;

                    // Rewriting IncidentDate raises its change notification, which makes
                    // SubmitCommand re-evaluate.
                    IncidentDate = NewNextDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                else
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidIncidentDate, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return false;
                }
            }
            else
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.ValidIncidentDate, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // Future days are rejected. The check below also rejects a later time on today's date.
            if (NewNextDate.Date > DateTime.Now.Date)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SafetyDateValidation, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // For example, at 10:00 today a picked time of 11:30 is rejected and 09:45 passes. The
            // same 11:30 on yesterday's date also passes.
            if (NewNextDate.Date == DateTime.Now.Date && NewNextDate.TimeOfDay > DateTime.Now.TimeOfDay)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SafetyTimeValidation, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            if (!IsVesselSelected && !IsSiteSelected)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Select Place of Observation ", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // Choosing vessel without selecting a vessel fails even when a site item is set. The
            // same applies to the site check below.
            if (IsVesselSelected && LocationsSelectedItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Select Vessel", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            if (IsSiteSelected && SiteLocationSelecteItem == null)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please Select Site", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            // When both places are set, the vessel takes precedence over the site.
            if (LocationsSelectedItem != null)
            {
                PlaceOfIncedent = LocationsSelectedItem.Description;
            }
            else if (SiteLocationSelecteItem != null)
            {
                PlaceOfIncedent = SiteLocationSelecteItem.Description;
            }

            // Success also leaves NewNextDate and PlaceOfIncedent set for the later steps and for
            // submission.
            return true;
        }

        private async Task<bool> ValidateStepTwo()
        {
            // ObservationsText is not required here; the Submit command and
            // SaveSafetyConcernDetails check it instead. HelpText is required only at this step.
            if (string.IsNullOrWhiteSpace(ActionsText))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SafetyActionText, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            else if (string.IsNullOrWhiteSpace(HelpText))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Please mention if you need any help or longer term solution to make the area safe", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }
            else if (IsEntryTextValid(ObservationsText) || IsEntryTextValid(ActionsText) || IsEntryTextValid(HelpText))
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return false;
            }

            return true;
        }

        private void NavigateToBackStep()
        {
            // Going back from step one does nothing.
            if (StepThree)
            {
                // Going back from step three keeps the attachments and the entered text; only the
                // step flags change.
                StepThree = false;
                StepTwo = true;
                StepOne = false;
            }
            else if (StepTwo)
            {
                StepThree = false;
                StepTwo = false;
                StepOne = true;
            }
        }

        private async Task OpenScanner()
        {
            try
            {
                // Busy stays set for the whole capture. It is cleared on the early return below
                // and at the end, after either capture path.
                Busy = true;
                // The media plugin must be initialised before its camera capabilities are read.
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    // This dialog takes its texts from GetDynamicStringByKey rather than from
                    // SeafarerResources.
                    await _pageDialogService.DisplayAlertAsync(GetDynamicStringByKey("NoCamera"), GetDynamicStringByKey("NoCameraAvailable"), GetDynamicStringByKey("ButtonOk"));
                    Busy = false;
                    return;
                }

                // StoreCameraMediaOptions is used with all its defaults.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                if (file != null)
                {
                    // The factory calls GetStream each time the image source is loaded, so the
                    // captured file is read again instead of its bytes being held.
                    AvailablePreview = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        return stream;
                    });
                    // The edited result reaches DocUploadList through SaveImageCommand, which
                    // calls FinalizeCrop with the saved file path.
                    ShowImageEditor = true;
                }

            }
            catch (Exception)
            {
                // If the plugin capture throws, the platform media service is tried instead. Its
                // result arrives later through CameraCaptureEvent.
                try
                {
                    await _mediaService.TakePhoto();
                }
                catch (Exception ex)
                {
                    IsPopUpDisplayed = true;
                    Exception.Error(GetType().Name, ex, false); IsPopUpDisplayed = false;
                }
            }
            // Step three is hidden while the image editor is in use. FinalizeCrop shows it again.
            StepThree = false;
            Busy = false;

        }

        private async Task GalleryAction()
        {
            IsCameraPreviewVisible = false;
            IsImagePreviewVisible = false;
            // Only the gallery flag is turned on; the camera and image previews are hidden while
            // picking.
            IsGalleryVisible = true;
            Busy = true;
            // This matches the five-attachment limit enforced in ConvertToPDF.
            int maxCount = 5;
            // The limit applies to a single pick only. For example, picking three different images
            // and then three more leaves six items, and Submit then stops at the limit check in
            // ConvertToPDF.
            await _mediaService.OpenGallery(maxCount, true);
            // PickDocumentFromGallery's finally also clears Busy when the images arrive.
            Busy = false;
        }

        private void ShowInfoTooltip(string id)
        {
            // A null id skips both lookups and shows the tooltip with whatever header and detail
            // it last had.
            if (id != null)
            {
                // Vessel tooltips are checked first, then office tooltips. The tooltip is shown
                // even if neither list has the id, and in that case the previous header and detail
                // are kept.
                SafetyVesselTooltipLookUp vessel = VesselObservationToolTipList?.Where(x => x.ReportTypeId == id).FirstOrDefault();
                // The id is compared with each list's ReportTypeId. Because the lists are accessed
                // with the null-conditional operator, a list that was never loaded simply finds
                // nothing.
                if (vessel != null)
                {
                    ToolTipHeader = vessel.Hint;
                    ToolTipDetail = vessel.LongDescription;
                }
                else
                {
                    SafetyOfficeTooltipLookUp office = OfficeObservationToolTipList?.Where(x => x.ReportTypeId == id).FirstOrDefault();
                    if (office != null)
                    {
                        ToolTipHeader = office.Hint;
                        ToolTipDetail = office.LongDescription;
                    }
                }
            }
            ShowToolTip = true;
        }

        private void CloseToolTip()
        {
            ShowToolTip = false;
        }

        private void SelectedIcon(IconLookUp iconLookUp)
        {
            // The current colour is captured before the reset below, because the check for whether
            // this icon was already selected compares against this colour. Only one rule is
            // selected at a time: tapping the selected rule clears the selection, and tapping
            // another rule replaces it.
            Color currentColor = iconLookUp.SelectionColor;
            SafetyRules.ForEach(rule =>
            {
                rule.IsSelected = false;
                rule.SelectionColor = Color.LightGray;
            });
            RulesIds.Clear();
            if (currentColor == Color.FromHex("#2164A3"))
            {
                iconLookUp.SelectionColor = Color.LightGray;
                iconLookUp.IsSelected = false;
                RulesIds.Remove(iconLookUp.Id);
            }
            else
            {
                // For example, with rule A selected, tapping B resets A, leaves RulesIds as [B]
                // and colours B. Tapping B again finds B already coloured and leaves nothing
                // selected.
                RulesIds.Add(iconLookUp.Id);
                iconLookUp.SelectionColor = Color.FromHex("#2164A3");
                iconLookUp.IsSelected = true;
            }
        }

        private async Task AnonymousToggle()
        {
            // Turning the switch off needs no confirmation, so nothing happens in that case.
            if (IsAnonymous)
            {
                // Cancelling the confirmation turns the switch back off.
                bool result = await _pageDialogService.DisplayAlertAsync("Confirm", $"Are you sure you want to report this anonymously?{Environment.NewLine}{Environment.NewLine}Note: Safety Observations are a key part of our 'Safety Catch of the Month' program; if you want to be considered for the program and its associate rewards, please do not report anonymously.", "Ok", "Cancel");
                // The dialog returns true for "Ok" and false for "Cancel", and the switch takes
                // that value.
                IsAnonymous = result;
            }
        }

        private async Task CloseStatusCommandAction()
        {
            try
            {
                // Busy disables this command while the navigation runs.
                Busy = true;
                // Both outcomes return to the root page. Failure hides the status panel first.
                if (_isStatusSuccess)
                {
                    await Navigation.GoBackToRootAsync();
                }
                else
                {
                    StatusVisibility = false;
                    await Navigation.GoBackToRootAsync();
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }

        async Task GetLocations()
        {
            try
            {
                List<Locations> locations = new List<Locations>();
                if (IsConnectionEnabled)
                {
                    AllowNavigation = false;
                    Busy = true;
                    // The callback replaces the empty default list, and the Count checks below
                    // read whatever list the callback left.
                    await InvokeAsync(() => Security.GetLocations(), res =>
                    {
                        locations = res;
                    });

                    // Type 4 entries fill the vessel list and type 2 entries fill the site list.
                    // The complete list is cached only when at least one vessel is present.
                    if (locations.Count > 0)
                    {
                        Locations = locations.Where(x => x.LocationType == (int)Models.Enums.SafetyObservationLocationType.Vessel).ToList();
                        SiteLocations = locations.Where(x => x.LocationType == (int)Models.Enums.SafetyObservationLocationType.Site).ToList();
                    }

                    // This check reads Locations, the vessel-only list, so a result that has sites
                    // but no vessels is not cached.
                    if (Locations != null && Locations.Any())
                    {
                        await _settingService.SaveLocations(locations);
                    }
                }
                else
                {
                    // When offline, the same split is applied to the cached list. This return
                    // skips the resets at the end of the method, as in GetSafetyRulesIcon.
                    locations = await _settingService.GetAllLocations();
                    if (locations.Count > 0)
                    {
                        Locations = locations.Where(x => x.LocationType == (int)Models.Enums.SafetyObservationLocationType.Vessel).ToList();
                        SiteLocations = locations.Where(x => x.LocationType == (int)Models.Enums.SafetyObservationLocationType.Site).ToList();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        async Task GetTypeofObservations()
        {
            try
            {
                if (!IsConnectionEnabled)
                {
                    // This method writes no cache of its own. The offline branch reads whatever
                    // the setting service's GetTypeOfIncidents returns.
                    List<ReportClassification> office = await _settingService.GetTypeOfIncidents();
                    // When offline, only cached types with the "office" description are offered.
                    TypeOfIncidents = office.Where(x => "office".Equals(x.TypeDescription)).ToList();
                    return;
                }
                else
                {
                    AllowNavigation = false;
                    Busy = true;
                    List<ReportClassification> typeOfIncidents = new List<ReportClassification>();
                    // When online, the types come from GetTypeOfIncidents(true) and are assigned
                    // without filtering. SaveSafetyConcernDetails later calls
                    // GetTypeOfIncidents(false) for vessel ids.
                    await InvokeAsync(() => Security.GetTypeOfIncidents(true), res =>
                    {
                        typeOfIncidents = res;
                    });
                    TypeOfIncidents = typeOfIncidents;
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        async Task GetPotentialConsequences()
        {
            try
            {
                if (!IsConnectionEnabled)
                {
                    // When offline, the cached list is used as it is, and the return skips the
                    // Busy and AllowNavigation resets below.
                    PotentialConsequence = await _settingService.GetPotentialConsequence();
                    return;
                }
                else
                {
                    AllowNavigation = false;
                    Busy = true;
                    List<PotentialConsequence> consequences = new List<PotentialConsequence>();
                    await InvokeAsync(() => Security.GetPotentialConsequences(), res =>
                    {
                        consequences = res;
                    });
                    // The server list is assigned even when it is empty, which replaces any
                    // previous list. Only a non-empty list is cached.
                    PotentialConsequence = consequences;

                    if (PotentialConsequence != null && PotentialConsequence.Any())
                    {
                        await _settingService.SavePotentialConsequence(PotentialConsequence);
                    }
                }
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        /// <summary>
        /// Validates form data and calls service to upload to backend
        /// </summary>
        private async Task SaveSafetyConcernDetails()
        {
            try
            {
                IncidentDetails details = new IncidentDetails();
                bool isSuccess = false;
                byte[] file = null;
                // This blank check repeats the one in the command's CanExecute, so the method also
                // works when it is called directly.
                if (string.IsNullOrWhiteSpace(ObservationsText))
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SafetyObservationText, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    return;
                }

                AllowNavigation = false;
                // From here on, Busy and AllowNavigation are restored on each exit path except the
                // offline one, which clears only Busy, before its dialog.
                Busy = true;

                if (DocUploadList != null && DocUploadList.Count > 0)
                {
                    // ConvertToPDF also sets AttachmentfileName and saves a copy on the device. It
                    // returns null when there are more than five items.
                    file = await ConvertToPDF();
                }

                // A null PDF means the limit was exceeded or the export failed. The submission
                // then stops before any data is sent or stored.
                if (DocUploadList != null && DocUploadList.Count > 0 && file == null)
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.TryAgain, SeafarerResources.ButtonOk);
                    IsPopUpDisplayed = false;
                    AllowNavigation = true;
                    Busy = false;
                    return;
                }

                details = new IncidentDetails();
                // The date is sent as an ISO 8601 round-trip string in UTC.
                details.DateOfOccurrence = NewNextDate.ToUniversalTime().ToString("o");
                details.IncidentTypeId = TypeOfIncidentSelectedItem?.Id;
                details.Observations = ObservationsText;
                details.ActionsTaken = ActionsText;
                details.IsAnonymousSubmission = IsAnonymous;
                details.Help = HelpText;
                // The same RulesIds list object is assigned, not a copy of it.
                details.RuleIds = RulesIds;
                details.ApplicationId = ApiUriConstants.ApplicationId;
                details.IsWorkStopped = IsWorkStopped;
                details.OperationId = SelectedOperationDropDown?.Identifier;
                // For example, with the unsafe-act dropdown visible, ActionId is the chosen act's
                // Identifier, or null if no act is chosen. With neither dropdown visible, it is
                // null.
                details.ActionId = IsUnsafeActDropdownVisible ? SelectedUnsafeActDropDown?.Identifier : IsUnsafeConditionDropdownVisible ? SelectedUnsafeConditionDropDown?.Identifier : null;
                // IAD_ID is sent only while potential consequences are shown; a hidden selection
                // is dropped.
                details.PotentialConsequencesId = ShowPotentialConsequesces ? SelectedPotentialConsequence?.IAD_ID : null;
                if (SelectedObservation != null)
                {
                    // These ids come from the selected observation type and are kept for a site or
                    // when no location is chosen. A vessel replaces them below.
                    details.ReportTypeId = SelectedObservation.ReportTypeId;
                    details.ClassificationId = SelectedObservation.Id;
                }

                if (file != null)
                {
                    EvraTo.Mobile.Seafarer.Models.Attachment attachment = new EvraTo.Mobile.Seafarer.Models.Attachment();
                    // Base64 makes the payload about 4/3 of the PDF size. For example, a 3 MB PDF
                    // becomes about 4 MB of text.
                    attachment.Base64FileContent = Convert.ToBase64String(file);
                    // AttachmentfileName was set by the ConvertToPDF call above, so it names this
                    // PDF.
                    attachment.FileName = AttachmentfileName;
                    attachment.DocumentCategory = "HazOcc";
                    details.Attachment = attachment;
                    attachment = null;
                }


                // Place starts empty, and its LocationType and VesselId stay null when no vessel
                // or site is chosen.
                Place place = new Place();
                if (LocationsSelectedItem != null)
                {
                    // LocationType is an int on the location and is sent as its decimal text, for
                    // example "4".
                    place.LocationType = LocationsSelectedItem?.LocationType.ToString();
                    place.VesselId = LocationsSelectedItem?.VesselId?.ToString();
                    List<ReportClassification> typeOfIncidents = new List<ReportClassification>();
                    // For a vessel, the report and classification ids are replaced by the entry
                    // with the same name from the GetTypeOfIncidents(false) list. If no name
                    // matches, both ids become null.
                    await InvokeAsync(() => Security.GetTypeOfIncidents(false), res =>
                    {
                        typeOfIncidents = res;
                    });
                    // SelectedObservation is non-null here, because step one required it. The name
                    // match uses string equality, which is exact and case-sensitive.
                    details.ReportTypeId = typeOfIncidents.Where(x => x.Name == SelectedObservation.Name).FirstOrDefault()?.ReportTypeId;
                    details.ClassificationId = typeOfIncidents.Where(x => x.Name == SelectedObservation.Name).FirstOrDefault()?.Id;
                }

                // When offline, the cached "vessel" types are used for the same name lookup. This
                // overwrites the ids set above.
                if (!BaseViewModel.IsDataConnectionEnabled() && LocationsSelectedItem != null)
                {
                    place.LocationType = LocationsSelectedItem?.LocationType.ToString();
                    place.VesselId = LocationsSelectedItem?.VesselId?.ToString();
                    List<ReportClassification> reportClassifications = await _settingService.GetTypeOfIncidents();
                    List<ReportClassification> typeOfIncidents = reportClassifications.Where(x => "vessel".Equals(x.TypeDescription)).ToList();
                    details.ReportTypeId = typeOfIncidents.Where(x => x.Name == SelectedObservation.Name).FirstOrDefault()?.ReportTypeId;
                    details.ClassificationId = typeOfIncidents.Where(x => x.Name == SelectedObservation.Name).FirstOrDefault()?.Id;
                }
                // The site is applied last, so it overwrites the vessel's place values if both are
                // set.
                if (SiteLocationSelecteItem != null)
                {
                    place.LocationType = SiteLocationSelecteItem?.LocationType.ToString();
                    place.VesselId = SiteLocationSelecteItem?.VesselId?.ToString();
                }
                details.Place = place;

                // When offline, the report is stored as separate incident, place, rule and
                // attachment records instead of being posted.
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    bool isSavedInternet = false;

                    List<IncidentDetails> list = await _settingService.GetAllIncidentDetails();
                    if (list != null && list.Any())
                    {
                        // The new local id is the id of the last stored incident plus one; for
                        // example, 7 becomes 8. This assumes the stored list ends with the highest
                        // id. The place uses the same value for both of its ids.
                        details.IncidentId = list.LastOrDefault().IncidentId + 1;
                        details.Place.IncidentId = details.IncidentId;
                        details.Place.PlaceId = details.IncidentId;
                    }
                    else
                    {
                        details.IncidentId = 1;
                        details.Place.IncidentId = 1;
                        details.Place.PlaceId = 1;
                    }

                    List<VRule> rules = new List<VRule>();
                    // The selected rules are stored as separate rows linked to the new local
                    // incident id.
                    foreach (var rule in RulesIds)
                    {
                        VRule r_Rule = new VRule();
                        r_Rule.RuleId = rule;
                        r_Rule.IncidentId = details.IncidentId;
                        rules.Add(r_Rule);
                    }

                    // SaveIncidentDetails returns a count, and only a positive count leads to the
                    // saved-data message. The place, rules and attachment are saved either way.
                    int savedCount = await _settingService.SaveIncidentDetails(details);
                    await _settingService.SaveIncidentPlaceDetails(details.Place);
                    await _settingService.SaveSelectedVRules(rules);

                    // The attachment is linked only after the id is known.
                    if (details.Attachment != null)
                    {
                        details.Attachment.IncidentId = details.IncidentId;
                        await _settingService.SaveAttachmentOfSafety(details.Attachment);
                    }
                    Busy = false;
                    if (savedCount > 0)
                    {
                        // Only the cancel button is given, so tapping "OK" returns false and the
                        // page goes back.
                        isSavedInternet = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected.Data is saved in local storage and it will be sent to server once you have internet connection", null, "OK");
                    }
                    else
                    {
                        // The failure dialog also has only the cancel button, so it too returns
                        // false and leaves the page.
                        isSavedInternet = await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "Details not saved try again", null, "OK");
                    }

                    if (!isSavedInternet)
                        await Navigation.GoBackAsync();

                    return;
                }


                // When online, the anonymous flag is passed a second time alongside the details,
                // and the service's boolean result decides which status is shown.
                await InvokeAsync(() => Security.PostSafetyIncidentDetails(details, IsAnonymous), res =>
                {
                    isSuccess = res;
                });

                if (isSuccess)
                {
                    _isStatusSuccess = true;
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    // SuccessVisibility and UpdateFailed are always set as opposites, to give the
                    // success or the failure look.
                    StatusText = SeafarerResources.SafetyConcernSuccessMsg;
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
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            // Reached after an online post or after a caught exception.
            AllowNavigation = true;
            Busy = false;
            Status = "";
        }

        private async Task<byte[]> ConvertToPDF()
        {
            // More than five photos aborts the export with no PDF, which also stops the
            // submission.
            if (DocUploadList.Count > 5)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Error, "Max 5 Attachment Allowed", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return null;
            }
            // Entries without image bytes are skipped, so the PDF can have fewer pages than the
            // list has items.
            IEnumerable<byte[]> documentSources = DocUploadList.Select(p => p.ImageBytes).Where(image => image != null);
            RadFixedDocument document = new RadFixedDocument();
            foreach (byte[] item in documentSources)
            {
                // One A4 page is added for each image, in DocUploadList order.
                RadFixedPage page = document.Pages.AddPage();
                page.Size = PageSize;
                FixedContentEditor editor = new FixedContentEditor(page);
                // Drawing starts at the top-left margin, and each image is fitted into the
                // remaining area.
                editor.Position.Translate(Margins.Left, Margins.Top);

                Block imageBlock = new Block();
                // Within the drawable area, the image is centred horizontally and placed at the
                // bottom.
                imageBlock.HorizontalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.HorizontalAlignment.Center;
                imageBlock.VerticalAlignment = Telerik.Windows.Documents.Fixed.Model.Editing.Flow.VerticalAlignment.Bottom;
                // Each image gets its own MemoryStream over the stored bytes.
                imageBlock.InsertImage(new MemoryStream(item), RemainingPageSize);
                editor.DrawBlock(imageBlock, RemainingPageSize);
            }
            PdfFormatProvider formatProvider = new PdfFormatProvider();
            // This converter is a process-wide setting, so it must be assigned before Export
            // encodes any JPEG images.
            FixedExtensibilityManager.JpegImageConverter = new CustomJpegImageConverter();
            // Encryption is off and image quality is set to low, which keeps the exported PDF
            // smaller at the cost of image detail.
            var pdfExportSettings = new PdfExportSettings()
            {
                IsEncrypted = false,
                ImageQuality = ImageQuality.Low
            };
            formatProvider.ExportSettings = pdfExportSettings;
            // Export writes the whole document into a byte array held in memory.
            var pdfByte = formatProvider.Export(document);
            // The name is "SafetyObservation_" followed by the time in ddMMyyHHmm format. Two
            // exports in the same minute therefore get the same name.
            AttachmentfileName = string.Format("{0}_{1}.pdf", Regex.Replace("Safety Observation", "[^0-9a-zA-Z]+", ""), DateTime.Now.ToString("ddMMyyHHmm"));
            // The stream wraps the same bytes that are returned, and the extension passed with it
            // is ".pdf".
            MemoryStream stream = new MemoryStream(pdfByte);
            // A copy is saved on the device. The returned bytes are what gets attached to the
            // report.
            await downloader.DownloadFile(stream, AttachmentfileName, Path.GetExtension(AttachmentfileName));
            return pdfByte;
        }

        #endregion

    }
}
