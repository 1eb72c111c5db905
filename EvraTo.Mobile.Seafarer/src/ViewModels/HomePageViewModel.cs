/*
 * Holds the state the seafarer home screen binds to: tasks grouped by category with their counts,
 * list heights and expand-arrow angles, plus assignment, travel, availability, policy,
 * notification, loyalty and chat values. Services arrive through the constructor and are kept in
 * read-only fields, except the clipboard service, which the field initializer fetches from the
 * Xamarin.Forms DependencyService. Most settable properties store their value through Prism's
 * SetProperty, which raises PropertyChanged only when the new value differs from the stored one.
 * Each command is built on first read and cached in its backing field, and several navigation
 * commands can only run while Busy is false. Writing a non-null task to SelectedListItem opens
 * that task's detail page at once, so the property works as a tap trigger rather than a held
 * selection.
 */
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using DateTime = System.DateTime;
using AcceptedNextAssignment = EvraTo.Mobile.Seafarer.Models.AcceptedNextAssignment;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public partial class HomePageViewModel : SeafarerBaseViewModel
    {
        #region private attributes

        /// <summary>
        /// This starts as false for every new view model instance.
        /// </summary>
        bool _isStackClearingStarted = false;
        private SeafarerBio _seafarerBio;
        /// <summary>
        /// Backing field for SelectedCampaignIndex. It starts at 0, the first campaign, on every
        /// new instance.
        /// </summary>
        private int selectedCampaignIndex;
        /// <summary>
        /// Set once in the constructor. Being readonly, it cannot be swapped after construction.
        /// </summary>
        private readonly IChatService _chatService;

        /// <summary>
        /// app settings
        /// </summary>
        private IAppSettings _appSettings;


        /// <summary>
        /// app update
        /// </summary>
        private IAppUpdate _appUpdate;
        /// <summary>
        /// These are the angles used for the expand arrows of the task lists.
        /// </summary>
        private const int Rotate180Degree = 180;
        private const int Rotate90Degree = 90;
        private const int Rotate0Degree = 0;
        /// <summary>
        /// This and the other readonly service fields are assigned only in the constructor. They
        /// hold whatever instances the container passed in, including null if null was passed.
        /// </summary>
        private readonly IPageDialogService _dialogService;
        private readonly INotificationManager _notificationManager;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Command backing fields stay null until their public property is first read. The property
        /// then builds the command and caches it, so every later read returns the same instance.
        /// </summary>
        private DelegateCommand<object> _expandTaskListCommand;
        private DelegateCommand<object> _selectedTaskCommand;
        /// <summary>
        /// The task list backing fields start null, so anything that binds to them sees no list
        /// until a value is assigned.
        /// </summary>
        private List<Tasks> _lstAllTask;
        private List<Tasks> _lstAllOnBoardingTasks;
        private List<Tasks> _lstAllOtherTasks;
        private List<Tasks> _lstAllCompletedTasks;
        /// <summary>
        /// These visibility flags start false, so the bound lists are hidden until code sets them.
        /// </summary>
        private bool _onboardListVisibility;
        private bool _otherTaskListVisibility;
        private string _voyageRewardText;
        private bool _isVoyageRegistered;


        /// <summary>
        /// The height request fields start at 0. The arrow rotation fields also start at 0, the
        /// same angle as Rotate0Degree.
        /// </summary>
        private bool _completedListVisibility;
        private int _onboardListViewHeightRequest;
        private int _otherTaskArrowRotation;
        private int _completedTaskArrowRotation;
        private int _onBoardArrowRotation;
        private int _cancelledListViewHeightRequest;
        private int _otherTaskListViewHeightRequest;
        private int _completedListViewHeightRequest;
        /// <summary>
        /// These expose the injected task and security services read-only to other code.
        /// </summary>
        public ITaskService TaskService { get => _taskService; }
        /// <summary>
        /// Returns the instance from the securityService constructor parameter. The separate
        /// security parameter is passed only to the base constructor.
        /// </summary>
        public ISecurityService SecurityService { get => _securityService; }
        /// <summary>
        /// The task and security fields are also exposed by the read-only properties above; the
        /// other services here are only reachable from inside the class.
        /// </summary>
        private readonly ITaskService _taskService;
        private readonly ISecurityService _securityService;
        private readonly ICrewingService _crewingService;
        private readonly ICrewService _crewService;
        private readonly IContentService _contentService;
        private readonly ITravelService _travelService;

        #region Categorywise Tasks

        /// <summary>
        /// OnBoardingTasks 
        /// </summary>
        private Tasks _listAllOnBoardingTasks;

        /// <summary>
        /// These hold one Tasks object per category, unlike the List&lt;Tasks&gt; fields that hold
        /// whole lists.
        /// </summary>
        private Tasks _listAllCompletedTasks;

        private Tasks _listAllCancelledTasks;

        /// <summary>
        /// AllOtherTasks
        /// </summary>
        private Tasks _listAllOtherTasks;

        /// <summary>
        /// Task counts are kept as strings, so the view shows whatever text is assigned. They are
        /// null until set.
        /// </summary>
        private string _seafarereCrewID;
        private string _onboardingTasksCount;
        private string _otherTasksCount;
        private string _completedTasksCount;
        private string _cancelledTasksCount;


        #endregion

        /// <summary>
        /// This holds the result wrapper from the task summary request, not just the list.
        /// </summary>
        private Models.Common.Result<List<UserTaskGroup>> userTaskSummary; 

        /// <summary>
        /// Each command field below is filled lazily by its matching property the first time that
        /// property is read.
        /// </summary>
        private DelegateCommand _pencilledAssignmentCommand;
        private DelegateCommand _nextAssigmentInfoCommand;
        private DelegateCommand _travelDetailCommand;
        private DelegateCommand _LaunchFreshChatMessagingCommand;
        private DelegateCommand _notificationDetailCommand;
        private DelegateCommand _editAvailabilityDateCommand;
        private DelegateCommand _profileCheckListCommand;
        private DelegateCommand _voyageRewardTapCommand;
        private DelegateCommand _offlineSafetyObservationTapCommand;
        private DelegateCommand _shipMoneyCardRegistrationTapCommand;
        private DelegateCommand _closeStatusCommand;
        /// <summary>
        /// Holds a value only while the SelectedListItem setter runs. The setter clears it again
        /// before it returns.
        /// </summary>
        private Tasks _selectedListItem;
        private List<PencilledAssignments> pencilledAssignment;
        private int _assignmentCount;
        private List<Models.TravelResponse> _travelDetails;
        private Models.TravelResponse _firstOrDefaultTravelResponse;
        /// <summary>
        /// The constructor sets this to a new empty instance, so unlike the database copy below it
        /// is not null after construction.
        /// </summary>
        private IsNotificationReadTable _isNotificationRead;
        private IsNotificationReadTable _isNotificationReadFromDb;
        private NextAssignmentResponse _nextAssignment;
        private List<Models.TravelResponse> _travelResponsesFromDb;
        private FeedBackPopUp _feedBackPopUp;
        private InputFeedBack _inputFeedBack;
        /// <summary>
        /// The same aggregator is also passed to the base constructor. This field keeps a reference
        /// for this class's own use.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Keeps the task most recently written to SelectedListItem after the selection field
        /// itself is cleared.
        /// </summary>
        private Tasks _tempTasks;
        private DelegateCommand _refreshHomePageCommand;
        private MobileAppMessageResponse _mobileAppMessageResponse;
        private bool _isMobileAppMessageUnReaded;
        private AvailabilityResponse _availabilityResponse;
        private CrewMemberOverview _crewOverviewDetails;
        private PencilledAssignments _firstPencilledAssignment;
        private DelegateCommand _navigateToAcceptedNextAssignmentCommand;
        private AcceptedNextAssignment _acceptedNextAssignment;
        private DocumentSummary _documentSummary;
        private string _profileChecklistTitle;
        private string _setupCheckListCount;
        /// <summary>
        /// Color is a struct, so these Color fields never hold null. They hold the struct's default
        /// value until set.
        /// </summary>
        private Color _setupCheckListColor;
        private bool _showProfileSetup;
        private DelegateCommand<string> _navigateToNavigateToMyDocumentCommand;
        private bool showDocumentSummary;
        private DelegateCommand<object> _selectedCampaignTaskCommand;
        /// <summary>
        /// Backing field for IsDataLoaded. It starts false on every new instance.
        /// </summary>
        private bool _isDataLoaded;
        private bool _noTaskMessage;
        private bool _isPolicyAvailable;
        private string _policyTitle;
        private Color _policyIconColor;
        private Color _runwayStatusColor;
        private string _runwayText;
        private string _policyAccessKey;
        private bool _policyPopUp;
        /// <summary>
        /// Unlike most command fields here, this one takes a string parameter when it runs.
        /// </summary>
        private DelegateCommand<string> _policyTapCommand;
        private DelegateCommand _vesselLocationTapCommand;
        private DelegateCommand _runwayTapCommand;
        private DelegateCommand<MobilisationGuidance> _mobilizationTapCommand;
        private DelegateCommand _closePolicyPopUpCommand;
        /// <summary>
        /// This is resolved through the Xamarin.Forms DependencyService when the view model is
        /// built, not injected like the other services.
        /// </summary>
        private readonly IClipboardService ClipboardService = DependencyService.Get<IClipboardService>();
        private DelegateCommand _copyPolicyAccessKeyCommand;
        private DelegateCommand _policySignLinkCommand;
        private Color _availabilityColor;
        private bool _showAvailabilltyDate;
        private bool _showCopiedToClipboard;
        /// <summary>
        /// This starts as true until a next-assignment request says otherwise.
        /// </summary>
        private bool isGetNextAssignmentSuccess = true;
        private DelegateCommand _availibilityDateInfoCommand;
        private AvailabilityDateInfoPopup _availabilityDateInfoPopup;
        /// <summary>
        /// Null here stands for no availability date at all. The view can tell that apart from any
        /// real date.
        /// </summary>
        private DateTime? _availabilityDate;
        private List<TaskSummary> _taskSummary;
        private List<UserTaskDetail> _campaignSummary;
        private bool _cached;
        /// <summary>
        /// Backing field for NotificationUnreadCount. It starts at 0.
        /// </summary>
        int notificationUnreadCount;
        private bool _showVLoyaltySiteButton;
        private string _freshChatMessageCount;
        private bool _showFreshChatMessageCount;
        /// <summary>
        /// This stays null until a travel response of this type is assigned.
        /// </summary>
        private Models.Fly2cTravelResponse fly2CTravel = null;
        private string _vLoyaltyStoryBlokParam;

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="HomePageViewModel"/> class.
        /// </summary>
        /// <param name="security">Security service.</param>
        /// <param name="pageDialogService">PageDialog service.</param>
        /// <param name="ex">Exception service.</param>
        /// <param name="eventAggregator">event aggregator.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="setting">setting service.</param>
        /// <param name="taskService">Task service.</param>
        /// <param name="crewingService">Crewing service.</param>
        /// <param name="crewService">crew service.</param>
        public HomePageViewModel(
            ISecurityService security,
            IPageDialogService pageDialogService,
            IExceptionService ex,
            IEventAggregator eventAggregator,
            INavigationService navigationService,
            ISettingService setting,
            ITaskService taskService,
            ISecurityService securityService,
            ICrewingService crewingService,
            ICrewService crewService,
            ITravelService travelService,
            Interface.IAppSettings appSettings,
            INotificationManager notificationManager,
            IAppUpdate appUpdate,
            IChatService chatService,
            IContentService contentService)
            : base(ex, security, navigationService, eventAggregator)
        {
            //Assign private properties.
            _dialogService = pageDialogService;
            // The exception, security, navigation and event aggregator arguments have already gone
            // to the base constructor. The remaining services are stored here.
            _settingService = setting;
            _taskService = taskService;
            _securityService = securityService;
            _crewingService = crewingService;
            _crewService = crewService;
            _contentService = contentService;
            _travelService = travelService;
            _appSettings = appSettings;
            _appUpdate = appUpdate;
            _notificationManager = notificationManager;
            // The table starts out as an empty instance, so bindings on IsNotificationRead have an
            // object from the first load onward.
            IsNotificationRead = new IsNotificationReadTable();
            _chatService = chatService;
            // Stored here as well as in the base class, so this class can reach the aggregator
            // through its own field.
            _eventAggregator = eventAggregator;



        }


        #region Public Properties

        /// <summary>
        /// Reading this property returns null at any time outside the setter, because the setter
        /// always clears the field before it returns.
        /// </summary>
        public Tasks SelectedListItem
        {
            get
            {
                return _selectedListItem;
            }
            set
            {
                // A null value is ignored, so clearing the selection from the view neither
                // navigates nor changes the stored task.
                if (value != null)
                {
                    // The field is null on entry, so for any non-null value this always stores it
                    // and raises PropertyChanged.
                    SetProperty(ref _selectedListItem, value);
                    // The page opens as soon as a non-null task is set, so any binding that writes
                    // this property starts a navigation.
                    NavigateToTaskDetailsPage(_selectedListItem);
                    _tempTasks = value;
                    // The backing field is cleared without raising a change, so tapping the same
                    // task again still counts as a new value in SetProperty and opens it again.
                    // The tapped task is kept in _tempTasks.
                    _selectedListItem = null;
                }
            }
        }

        public Color AvailabilityColor
        {
            get
            {
                return _availabilityColor;
            }

            set
            {
                SetProperty(ref _availabilityColor, value);
            }
        }

        /// <summary>
        /// Nullable date. Setting null when the stored value is already null raises no change.
        /// </summary>
        public DateTime? AvailabilityDate
        {
            get
            {
                return _availabilityDate;
            }

            set
            {
                SetProperty(ref _availabilityDate, value);
            }
        }

        public bool ShowAvailabilltyDate
        {
            get
            {
                return _showAvailabilltyDate;
            }

            set
            {
                SetProperty(ref _showAvailabilltyDate, value);
            }
        }

        /// <summary>
        /// A plain flag. Nothing in this property resets it to false by itself.
        /// </summary>
        public bool ShowCopiedToClipboard
        {
            get
            {
                return _showCopiedToClipboard;
            }

            set
            {
                SetProperty(ref _showCopiedToClipboard, value);
            }
        }
        public bool IsPolicyAvailable
        {
            get
            {
                return _isPolicyAvailable;
            }

            set
            {
                SetProperty(ref _isPolicyAvailable, value);
            }
        }

        public string PolicyTitle
        {
            get
            {
                return _policyTitle;
            }

            set
            {
                SetProperty(ref _policyTitle, value);
            }
        }

        public Color PolicyIconColor
        {
            get
            {
                return _policyIconColor;
            }

            set
            {
                SetProperty(ref _policyIconColor, value);
            }
        }
        public Color RunwayStatusColor
        {
            get
            {
                return _runwayStatusColor;
            }

            set
            {
                SetProperty(ref _runwayStatusColor, value);
            }
        }
        public string RunwayText
        {
            get
            {
                return _runwayText;
            }

            set
            {
                SetProperty(ref _runwayText, value);
            }
        }
        public string PolicyAccessKey
        {
            get
            {
                return _policyAccessKey;
            }

            set
            {
                SetProperty(ref _policyAccessKey, value);
            }
        }
        /// <summary>
        /// A plain flag. The view's policy popup can bind to it, and only code that assigns false
        /// hides it again.
        /// </summary>
        public bool PolicyPopUp
        {
            get
            {
                return _policyPopUp;
            }

            set
            {
                SetProperty(ref _policyPopUp, value);
            }
        }

        /// <summary>
        /// A string rather than a number, so a count such as 3 has to be assigned as "3".
        /// </summary>
        public string OnboardingTasksCount
        {
            get
            {
                return _onboardingTasksCount;
            }
            set
            {
                SetProperty(ref _onboardingTasksCount, value);
            }
        }
        public bool IsDataLoaded
        {
            get
            {
                return _isDataLoaded;
            }
            set
            {
                SetProperty(ref _isDataLoaded, value);
            }
        }
        /// <summary>
        /// Independent of the task lists. Setting a list does not update this flag by itself.
        /// </summary>
        public bool NoTaskMessage
        {
            get
            {
                return _noTaskMessage;
            }
            set
            {
                SetProperty(ref _noTaskMessage, value);
            }
        }
        public string OtherTasksCount
        {
            get
            {
                return _otherTasksCount;
            }
            set
            {
                SetProperty(ref _otherTasksCount, value);
            }
        }

        public string CompletedTasksCount
        {
            get
            {
                return _completedTasksCount;
            }
            set
            {
                SetProperty(ref _completedTasksCount, value);
            }
        }

        public string CancelledTasksCount
        {
            get
            {
                return _cancelledTasksCount;
            }
            set
            {
                SetProperty(ref _cancelledTasksCount, value);
            }
        }

        /// <summary>
        /// A single Tasks object for the onboarding category, separate from the
        /// LstAllOnBoardingTasks list.
        /// </summary>
        public Tasks ListAllOnBoardingTasks
        {
            get
            {
                return _listAllOnBoardingTasks;
            }
            set
            {
                SetProperty(ref _listAllOnBoardingTasks, value);
            }
        }
        public Tasks ListAllCompletedTasks
        {
            get
            {
                return _listAllCompletedTasks;
            }
            set
            {
                SetProperty(ref _listAllCompletedTasks, value);
            }
        }
        public Tasks ListAllCancelledTasks
        {
            get
            {
                return _listAllCancelledTasks;
            }
            set
            {
                SetProperty(ref _listAllCancelledTasks, value);
            }
        }

        public Tasks ListAllOtherTasks
        {
            get
            {
                return _listAllOtherTasks;
            }
            set
            {
                SetProperty(ref _listAllOtherTasks, value);
            }
        }

        /// <summary>
        /// SetProperty compares lists by reference. Changing this list in place and assigning the
        /// same instance again raises no change, so the view is only refreshed when a new list
        /// object is assigned.
        /// </summary>
        public List<Tasks> LstAllTask
        {
            get
            {
                return _lstAllTask;
            }
            set
            {
                SetProperty(ref _lstAllTask, value);
            }
        }

        public List<Tasks> LstAllOnBoardingTasks
        {
            get
            {
                return _lstAllOnBoardingTasks;
            }
            set
            {
                SetProperty(ref _lstAllOnBoardingTasks, value);
            }
        }
        public List<Tasks> LstAllOtherTasks
        {
            get
            {
                return _lstAllOtherTasks;
            }
            set
            {
                SetProperty(ref _lstAllOtherTasks, value);
            }
        }

        public List<Tasks> LstAllCompletedTasks
        {
            get
            {
                return _lstAllCompletedTasks;
            }
            set
            {
                SetProperty(ref _lstAllCompletedTasks, value);
            }
        }

        /// <summary>
        /// True shows the onboarding list. It is set apart from OnBoardArrowRotation, so code that
        /// toggles one has to update the other too.
        /// </summary>
        public bool OnboardListVisibility
        {
            get
            {
                return _onboardListVisibility;
            }
            set
            {
                SetProperty(ref _onboardListVisibility, value);
            }
        }

        public bool OtherTaskListVisibility
        {
            get
            {
                return _otherTaskListVisibility;
            }
            set
            {
                SetProperty(ref _otherTaskListVisibility, value);
            }
        }

        public bool CompletedListVisibility
        {
            get
            {
                return _completedListVisibility;
            }
            set
            {
                SetProperty(ref _completedListVisibility, value);
            }
        }

        /// <summary>
        /// Arrow angles in degrees, meant to take the Rotate0Degree, Rotate90Degree or
        /// Rotate180Degree values.
        /// </summary>
        public int OnBoardArrowRotation
        {
            get
            {
                return _onBoardArrowRotation;
            }
            set
            {
                SetProperty(ref _onBoardArrowRotation, value);
            }
        }

        public int CompletedTaskArrowRotation
        {
            get
            {
                return _completedTaskArrowRotation;
            }
            set
            {
                SetProperty(ref _completedTaskArrowRotation, value);
            }
        }

        public int OtherTaskArrowRotation
        {
            get
            {
                return _otherTaskArrowRotation;
            }
            set
            {
                SetProperty(ref _otherTaskArrowRotation, value);
            }
        }

        public string SeafarereCrewID
        {
            get
            {
                return _seafarereCrewID;
            }
            set
            {
                SetProperty(ref _seafarereCrewID, value);
            }
        }
        public int OnboardListViewHeightRequest
        {
            get { return _onboardListViewHeightRequest; }
            set
            {
                // The callback raises PropertyChanged for this property again after SetProperty
                // has raised it, but only when the value actually changed.
                SetProperty(ref _onboardListViewHeightRequest, value,
                    () => RaisePropertyChanged(nameof(OnboardListViewHeightRequest)));
            }
        }

        /// <summary>
        /// Follows the same pattern as the onboarding height: a real change raises PropertyChanged
        /// twice, while an equal value raises nothing.
        /// </summary>
        public int OtherTaskListViewHeightRequest
        {
            get { return _otherTaskListViewHeightRequest; }
            set
            {
                SetProperty(ref _otherTaskListViewHeightRequest, value,
                    () => RaisePropertyChanged(nameof(OtherTaskListViewHeightRequest)));
            }
        }

        /// <summary>
        /// Same double notification on change as the other list height properties.
        /// </summary>
        public int CompletedListViewHeightRequest
        {
            get { return _completedListViewHeightRequest; }
            set
            {
                SetProperty(ref _completedListViewHeightRequest, value,
                    () => RaisePropertyChanged(nameof(CompletedListViewHeightRequest)));
            }
        }
        /// <summary>
        /// Same double notification on change as the other list height properties.
        /// </summary>
        public int CancelledListViewHeightRequest
        {
            get { return _cancelledListViewHeightRequest; }
            set
            {
                SetProperty(ref _cancelledListViewHeightRequest, value,
                    () => RaisePropertyChanged(nameof(CancelledListViewHeightRequest)));
            }
        }


        /// <summary>
        /// Setter before getter makes no difference to behaviour. An equal count raises no change.
        /// </summary>
        public int AssignmentCount
        {
            set
            {
                SetProperty(ref _assignmentCount, value);
            }
            get
            {
                return _assignmentCount;
            }
        }

        /// <summary>
        /// Compared by reference like the task lists, so only a new list instance raises a change.
        /// </summary>
        public List<Models.TravelResponse> TravelDetails
        {
            set
            {
                SetProperty(ref _travelDetails, value);
            }
            get
            {
                return _travelDetails;
            }
        }

        /// <summary>
        /// Held apart from TravelDetails. Assigning TravelDetails does not fill this value.
        /// </summary>
        public Models.TravelResponse FirstOrDefaultTravelResponse
        {
            set
            {
                SetProperty(ref _firstOrDefaultTravelResponse, value);
            }
            get
            {
                return _firstOrDefaultTravelResponse;
            }
        }
        /// <summary>
        /// Encapsulation of <see cref="IsNotificationRead"/> model object.
        /// </summary>
        public IsNotificationReadTable IsNotificationRead
        {
            // The constructor's first assignment goes through this setter. Because the field was
            // null, that assignment raises PropertyChanged once.
            set
            {
                SetProperty(ref _isNotificationRead, value);
            }
            get
            {
                return _isNotificationRead;
            }
        }
        /// <summary>
        /// Starts null, unlike IsNotificationRead. Bindings on it see null until a value is
        /// assigned.
        /// </summary>
        public IsNotificationReadTable IsNotificationReadFromDb
        {
            set
            {
                SetProperty(ref _isNotificationReadFromDb, value);
            }
            get
            {
                return _isNotificationReadFromDb;
            }
        }

        /// <summary>
        /// Null until assigned. A binding on a member of it shows nothing while it is null.
        /// </summary>
        public NextAssignmentResponse NextAssignment
        {
            set
            {
                SetProperty(ref _nextAssignment, value);
            }
            get
            {
                return _nextAssignment;
            }
        }

        public List<Models.TravelResponse> TravelResponsesFromDb
        {
            set
            {
                SetProperty(ref _travelResponsesFromDb, value);
            }
            get
            {
                return _travelResponsesFromDb;
            }
        }

        public MobileAppMessageResponse MobileAppMessageResponse
        {
            get { return _mobileAppMessageResponse; }
            set
            {
                SetProperty(ref _mobileAppMessageResponse, value);
            }
        }

        /// <summary>
        /// A plain flag, set apart from MobileAppMessageResponse. Assigning a response does not
        /// update it.
        /// </summary>
        public bool IsMobileAppMessageUnReaded
        {
            get { return _isMobileAppMessageUnReaded; }
            set
            {
                SetProperty(ref _isMobileAppMessageUnReaded, value);
            }
        }

        /// <summary>
        /// Expression-bodied form of the same SetProperty pattern. An unchanged count raises
        /// nothing.
        /// </summary>
        public int NotificationUnreadCount { get => notificationUnreadCount; set => SetProperty(ref notificationUnreadCount, value); }

        public AvailabilityResponse AvailabilityResponse
        {
            get { return _availabilityResponse; }
            set { SetProperty(ref _availabilityResponse, value); }
        }
        public CrewMemberOverview CrewOverviewDetails
        {
            get { return _crewOverviewDetails; }
            set { SetProperty(ref _crewOverviewDetails, value); }
        }

        public PencilledAssignments FirstPencilledAssignment
        {
            get { return _firstPencilledAssignment; }
            set { SetProperty(ref _firstPencilledAssignment, value); }
        }
        public AcceptedNextAssignment AcceptedNextAssignment
        {
            get { return _acceptedNextAssignment; }
            set { SetProperty(ref _acceptedNextAssignment, value); }
        }
        public List<TaskSummary> TaskSummary
        {
            get => _taskSummary;
            // Only this view model can replace the summary list; views can read it but not assign
            // it.
            private set => SetProperty(ref _taskSummary, value);
        }
        /// <summary>
        /// Unlike TaskSummary, any caller can replace this list.
        /// </summary>
        public List<UserTaskDetail> CampaignSummary
        {
            get => _campaignSummary;
            set => SetProperty(ref _campaignSummary, value);
        }
        /// <summary>
        /// Zero-based, starting at the first campaign. Nothing here checks it against the size of
        /// CampaignSummary.
        /// </summary>
        public int SelectedCampaignIndex
        {
            get => selectedCampaignIndex;
            set => SetProperty(ref selectedCampaignIndex, value);
        }

        public DocumentSummary DocumentSummary
        {
            get => _documentSummary;
            set => SetProperty(ref _documentSummary, value);
        }
        /// <summary>
        /// A plain flag. Assigning DocumentSummary does not set it.
        /// </summary>
        public bool ShowDocumentSummary
        {
            get => showDocumentSummary;
            set => SetProperty(ref showDocumentSummary, value);
        }
        public SeafarerBio SeafarerBio
        {
            get { return _seafarerBio; }
            set { SetProperty(ref _seafarerBio, value); }
        }

    
        public string VoyageRewardText
        {
            get { return _voyageRewardText; }
            set { SetProperty(ref _voyageRewardText, value); }
        }

        /// <summary>
        /// A plain flag, independent of VoyageRewardText.
        /// </summary>
        public bool IsVoyageRegistered
        {
            get { return _isVoyageRegistered; }
            set { SetProperty(ref _isVoyageRegistered, value); }
        }


        public bool ShowVLoyaltySiteButton
        {
            get { return _showVLoyaltySiteButton; }
            set { SetProperty(ref _showVLoyaltySiteButton, value); }
        }


        /// <summary>
        /// Text for the chat badge. ShowFreshChatMessageCount is set apart from it, so code that
        /// shows a count must set both.
        /// </summary>
        public string FreshChatMessageCount
        {
            get { return _freshChatMessageCount; }
            set { SetProperty(ref _freshChatMessageCount, value); }
        }

        public bool ShowFreshChatMessageCount
        {
            get { return _showFreshChatMessageCount; }
            set { SetProperty(ref _showFreshChatMessageCount, value); }
        }


        public string VLoyaltyStoryBlokParam
        {
            get { return _vLoyaltyStoryBlokParam; }
            set { SetProperty(ref _vLoyaltyStoryBlokParam, value); }
        }

        /// <summary>
        /// A string, like the task counts, so the view shows exactly the text assigned.
        /// </summary>
        public string SetupCheckListCount
        {
            get => _setupCheckListCount;
            set => SetProperty(ref _setupCheckListCount, value);
        }

        public string ProfileChecklistTitle
        {
            get => _profileChecklistTitle;
            set => SetProperty(ref _profileChecklistTitle, value);
        }

        public Color SetupCheckListColor
        {
            get => _setupCheckListColor;
            set => SetProperty(ref _setupCheckListColor, value);
        }

        /// <summary>
        /// A plain flag, independent of the checklist title, count and colour above.
        /// </summary>
        public bool ShowProfileSetup
        {
            get => _showProfileSetup;
            set => SetProperty(ref _showProfileSetup, value);
        }
        #endregion

        #region Public Commands       

        /// <summary>
        /// This command has no CanExecute check, unlike the navigation commands further down, so it
        /// stays enabled while Busy is true. The async lambda runs as async void, so an exception
        /// from RefreshHomePage is not passed back to whatever ran the command.
        /// </summary>
        public DelegateCommand RefreshHomePageCommand
            => _refreshHomePageCommand ?? (_refreshHomePageCommand = new DelegateCommand(async () =>
            {
                // The refresh flag is set before the refresh is awaited, so it is already in place
                // while RefreshHomePage runs.
                AppProperties.SetAppProperty(Key.Refresh, true);

                // The true argument is the only input RefreshHomePage gets from this command.
                await RefreshHomePage(true);
            }));

        /// <summary>
        /// Expands the tasklistview
        /// </summary>
        public DelegateCommand<object> ExpandTaskListCommand =>
          _expandTaskListCommand ?? (_expandTaskListCommand = new DelegateCommand<object>(ShowTasksList));

        /// <summary>
        /// No CanExecute check, so a task tap is handled even while Busy is true. The tapped item
        /// arrives as a plain object.
        /// </summary>
        public DelegateCommand<object> SelectedTaskCommand =>
          _selectedTaskCommand ?? (_selectedTaskCommand = new DelegateCommand<object>(SelectedTask));
        /// <summary>
        /// Same shape as SelectedTaskCommand: always enabled, with the parameter passed as an
        /// object.
        /// </summary>
        public DelegateCommand<object> SelectedCampaignTaskCommand =>
          _selectedCampaignTaskCommand ?? (_selectedCampaignTaskCommand = new DelegateCommand<object>(SelectedCampaignTask));

        /// <summary>
        /// Opens the pencilled assignment
        /// </summary>
        public DelegateCommand PencilledAssignmentCommand =>
            _pencilledAssignmentCommand ?? (_pencilledAssignmentCommand = new DelegateCommand(async () => await PencilledAssignment(),
              () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// CanExecute is false while Busy is true. ObservesProperty makes the command re-check that
        /// each time Busy raises PropertyChanged, so bound buttons turn off and on with it.
        /// </summary>
        public DelegateCommand NextAssigmentInfoCommand =>
                _nextAssigmentInfoCommand ?? (_nextAssigmentInfoCommand = new DelegateCommand(async () => await NextAssigmentInfo(),
                  () => !Busy).ObservesProperty(() => Busy));
        /// <summary>
        /// Uses the same Busy gate as the other navigation commands, so a second tap during a busy
        /// period does nothing.
        /// </summary>
        public DelegateCommand TravelDetailCommand =>
            _travelDetailCommand ?? (_travelDetailCommand = new DelegateCommand(async () => await NavigateToTravelDetailPage(),
              () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Uses the same Busy gate. NavigateToProfileChecklistPage is awaited inside an async
        /// lambda, so its failures are not returned to the caller.
        /// </summary>
        public DelegateCommand ProfileCheckListCommand =>
                _profileCheckListCommand ?? (_profileCheckListCommand = new DelegateCommand(async () => await NavigateToProfileChecklistPage(),
                  () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Uses the same Busy gate as the commands above. Each of them is built once and then
        /// reused.
        /// </summary>
        public DelegateCommand NotificationDetailCommand =>
                _notificationDetailCommand ?? (_notificationDetailCommand = new DelegateCommand(async () => await NavigateToMobileAppMessagePage(),
                  () => !Busy).ObservesProperty(() => Busy));
        #endregion

    }
}
