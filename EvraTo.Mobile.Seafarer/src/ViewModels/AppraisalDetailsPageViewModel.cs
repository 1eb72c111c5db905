/*
 * Drives a page that shows one appraisal and lets the seafarer acknowledge, accept or reject it.
 * OnNavigatedTo reads the Appraisal passed in navigation, builds the section list and decides
 * which buttons, checkbox state and declaration text to show from the appraisal's agreement flag
 * and status. The accept and edit commands change that state and open a comment panel. The save
 * commands then require a comment, gather device and time details into an AppraisalRequest and
 * send it through the crew service. The reply sets the base class's status fields, and closing the
 * status panel returns to the previous page.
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
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class AppraisalDetailsPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Starts as null but is set from the constructor argument, which is the only place a
        /// readonly field can still be assigned; every alert in this class goes through it.
        /// </summary>
        private readonly IPageDialogService _pageDialogService = null;
        private readonly ICrewService _crewService;

        private Appraisal _appraisal;

        public Appraisal Appraisal
        {
            get { return _appraisal; }
            set { SetProperty(ref _appraisal, value); }
        }

        private string _seafarerName;

        public string SeafarerName
        {
            get { return _seafarerName; }
            set { SetProperty(ref _seafarerName, value); }
        }

        private string _appraiserName;
        public string AppraiserName
        {
            get { return _appraiserName; }
            set { SetProperty(ref _appraiserName, value); }
        }

        private string _acceptedDescription;
        public string AcceptedDescription
        {
            get { return _acceptedDescription; }
            set { SetProperty(ref _acceptedDescription, value); }
        }

        private bool _showAcceptButton;
        public bool ShowAcceptButton
        {
            get { return _showAcceptButton; }
            set { SetProperty(ref _showAcceptButton, value); }
        }
        private bool _showRejectedButton;
        public bool ShowRejectedButton
        {
            get { return _showRejectedButton; }
            set { SetProperty(ref _showRejectedButton, value); }
        }

        private bool _acceptIsChecked;
        public bool AcceptIsChecked
        {
            get { return _acceptIsChecked; }
            set { SetProperty(ref _acceptIsChecked, value); }
        }

        private bool _showEdit;
        public bool ShowEdit
        {
            get { return _showEdit; }
            set { SetProperty(ref _showEdit, value); }
        }

        private string _comment;

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        private bool _showComment;

        public bool ShowComment
        {
            get { return _showComment; }
            set { SetProperty(ref _showComment, value); }
        }

        /// <summary>
        /// Light gray while the comment panel is open or cancelled, and red when a save is tried
        /// with an empty or whitespace-only comment.
        /// </summary>
        Color commentBorderColor;

        public Color CommentBorderColor
        {
            get { return commentBorderColor; }
            set { SetProperty(ref commentBorderColor, value); }
        }

        private List<AppraisalSectionItemViewModel> _appraisalSection;

        public List<AppraisalSectionItemViewModel> AppraisalSection
        {
            get { return _appraisalSection; }
            set { SetProperty(ref _appraisalSection, value); }
        }

        /// <summary>
        /// Each backing field is filled the first time its command property is read and reused
        /// after that, so bindings always get the same command instance.
        /// </summary>
        private DelegateCommand<string> _setQuestionVisibilityCommand;
        private DelegateCommand<string> _clickAcceptCommand;
        private DelegateCommand _clickRejectCommand;
        private DelegateCommand _clickEditCommand;
        private DelegateCommand _saveAcceptAppraisalCommand;
        private DelegateCommand _saveRejectAppraisalCommand;
        private DelegateCommand _closeAppraisalCommentCommand;
        private DelegateCommand _closeStatusCommand;
        public DelegateCommand<string> SetQuestionVisibilityCommand => _setQuestionVisibilityCommand ?? (_setQuestionVisibilityCommand = new DelegateCommand<string>(obj => SetQuestionVisibility(obj)));
        /// <summary>
        /// The string parameter selects the mode: "accept" hides the reject button when the comment
        /// panel opens, and any other value shows it.
        /// </summary>
        public DelegateCommand<string> ClickAcceptCommand =>
             _clickAcceptCommand ?? (_clickAcceptCommand = new DelegateCommand<string>(async obj => await Validate(obj)));
        public DelegateCommand ClickEditCommand =>
                _clickEditCommand ?? (_clickEditCommand = new DelegateCommand(() => AllowReject()));
        public DelegateCommand SaveAcceptAppraisalCommand =>
               _saveAcceptAppraisalCommand ?? (_saveAcceptAppraisalCommand = new DelegateCommand(async () => await SaveAcceptedResponse()));
        public DelegateCommand SaveRejectAppraisalCommand =>
               _saveRejectAppraisalCommand ?? (_saveRejectAppraisalCommand = new DelegateCommand(async () => await SaveRejectedResponse()));

        public DelegateCommand CloseAppraisalCommentCommand =>
             _closeAppraisalCommentCommand ?? (_closeAppraisalCommentCommand = new DelegateCommand(() => CancelAppraiseeComment()));

        public DelegateCommand CloseStatusCommand
        {
            get
            {
                // The can-execute check keeps the command disabled while Busy is true, and
                // ObservesProperty re-runs that check whenever Busy changes.
                return _closeStatusCommand ?? (_closeStatusCommand
                    = new DelegateCommand(async () => await CloseStatusCommandAction(),
                        () => !Busy).ObservesProperty(() => Busy));
            }
        }
        public AppraisalDetailsPageViewModel(IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService, ICrewService crewService
            ) : base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = pageDialogService;
            _crewService = crewService;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var keys = new List<string> {
                "AppraisalDetailsTitle",
                "Master",
                "Type",
                "Reason",
                "Appraiser",
                "ReportDate",
                "ReviewStart",
                "ReviewEnd",
                "SignedBy",
                "DateOfSigning",
                "Ratings",
                "AppraiserComments",
                "MasterComment" };
            // Hands the page's text keys to the base class so its labels follow the selected
            // language.
            SetSelectedLanguageByKey(keys);

            // Everything below depends on an Appraisal being passed in; without one the page keeps
            // its default, empty state.
            if (parameters.ContainsKey("Appraisal"))
            {
                Appraisal = parameters.GetValue<Appraisal>("Appraisal");
                // SeafarerName stays null if no FullName is stored, and C# string concatenation
                // then treats it as empty, so the declaration reads "I , hereby confirm…".
                if (Application.Current.Properties.ContainsKey("FullName"))
                {
                    SeafarerName = Application.Current.Properties["FullName"] as string;
                }

                AppraiserName = Appraisal.AppraiserForename + " " + Appraisal.AppraiserSurname;
                // Uses string.Contains on the StatusCheck attribute name, which is a substring
                // test, so a status that is only part of that name also matches.
                ShowRejectedButton = Appraisal.IsAgreedBySeaferer && Appraisal.ShowDecalarationPanel && (EnumExtensions.GetEnumAttribute(AppraisalStatus.StatusCheck).Name.Contains(Appraisal?.AppraisalStatus)) ? true : false;

                var appraisalQuestions = new List<AppraisalSectionItemViewModel>();
                foreach (var item in Appraisal.AppraisalSections)
                {
                    // Marks every question before it is wrapped, so all questions in every section
                    // carry Question = true.
                    foreach (var question in item.ApprasialQuestions)
                    {
                        question.Question = true;
                    }
                    appraisalQuestions.Add(new AppraisalSectionItemViewModel(item.Title, item.Description,true, item.ApprasialQuestions));
                }
                // If the appraisal has no sections, AppraisalSection keeps whatever value it
                // already had instead of being replaced by an empty list.
                if (appraisalQuestions != null && appraisalQuestions.Count > 0)
                {
                    AppraisalSection = appraisalQuestions;
                }

                if (Appraisal != null)
                {
                    // Unlike the Rejected check below, these statuses are matched by exact
                    // equality through List.Contains.
                    var AcceptAppraisalStatuses = new List<string>() { EnumExtensions.GetEnumAttribute(AppraisalStatus.WithMaster).Name, EnumExtensions.GetEnumAttribute(AppraisalStatus.StatusCheck).Name };
                    // The branches are tried in order and the first match wins. Example: not yet
                    // agreed and status WithMaster gives the accept button, an unticked checkbox
                    // and the "reviewed" text; agreed but with no SeafarerAgreedOnMetaData falls
                    // through to the Rejected test and then to the final branch.
                    if (!Appraisal.IsAgreedBySeaferer && AcceptAppraisalStatuses.Contains(Appraisal.AppraisalStatus))
                    {
                        ShowAcceptButton = true;
                        ShowRejectedButton = Appraisal.ShowRejectButton;
                        // The box starts unticked here, so Validate blocks the accept flow until
                        // the seafarer ticks it.
                        AcceptIsChecked = false;
                        AcceptedDescription = "I " + SeafarerName + ", hereby confirm that I have reviewed the Appraisal.";
                    }
                    else if (Appraisal.IsAgreedBySeaferer &&Appraisal.SeafarerAgreedOnMetaData!=null)
                    {
                        ShowAcceptButton = false;
                        ShowRejectedButton = Appraisal.ShowRejectButton;
                        AcceptIsChecked = true;
                        AcceptedDescription = "I " + SeafarerName + ", hereby confirm that I have reviewed and agree with the Appraisal.";
                    }
                    else if ((EnumExtensions.GetEnumAttribute(AppraisalStatus.Rejected).Name.Contains(Appraisal.AppraisalStatus)))
                    {
                        ShowAcceptButton = false;
                        ShowRejectedButton  = Appraisal.ShowRejectButton;
                        AcceptIsChecked = true;
                        AcceptedDescription = SeafarerName + ", has reviewed and rejected with the Appraisal.";
                    }
                    else
                    {
                        ShowRejectedButton = Appraisal.ShowRejectButton;
                        ShowAcceptButton = false;
                        AcceptIsChecked = true;
                        AcceptedDescription = SeafarerName + ", has reviewed and agree with the Appraisal.";
                    }

                }


            }
        }

        private void SetQuestionVisibility(string obj)
        {
            foreach (var item in AppraisalSection)
            {
            }
            RaisePropertyChanged(nameof(AppraisalSection));
        }


        /// <summary>
        /// Bound to ClickEditCommand. It unticks the checkbox, which forces the seafarer to tick it
        /// again before Validate will open the comment panel, and it swaps the declaration for the
        /// disagreement text.
        /// </summary>
        public void AllowReject()
        {
            ShowRejectedButton = true;
            AcceptIsChecked = false;
            AcceptedDescription = "I " + SeafarerName + ", hereby confirm that I have reviewed and don't agree with the Appraisal.";
        }

        /// <summary>
        /// The checks run in a fixed order: connectivity first, then the checkbox, and only then
        /// the reject-button mode and the comment panel. This method saves nothing; the save
        /// commands do that once the panel is open.
        /// </summary>
        private async Task Validate(string acceptParam)
        {
            if (!IsDataConnectionEnabled())
            {
                // IsPopUpDisplayed is true only while the alert is awaited and is cleared once it
                // closes.
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
                return;
            }

            if (!AcceptIsChecked)
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync("Appraisal", "Please tick the checkbox", SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return;

            }
            // Only the exact, case-sensitive value "accept" hides the reject button. Null, empty
            // or any other text shows it.
            if (!string.IsNullOrWhiteSpace(acceptParam) && "accept".Equals(acceptParam))
            {
                ShowRejectedButton = false;
            }
            else
            {
                ShowRejectedButton = true;
            }


            // Resets the border to gray in case an earlier empty-comment save turned it red.
            CommentBorderColor = Color.LightGray;

            ShowComment = true;
        }

        /// <summary>
        /// Clears the comment so the panel opens empty next time, and resets the border color.
        /// </summary>
        private void CancelAppraiseeComment()
        {
            ShowComment = false;
            CommentBorderColor = Color.LightGray;
            Comment = null;
        }

        /// <summary>
        /// Sends the acceptance. A missing connection shows an alert and a blank comment turns the
        /// border red; both stop the method before any request is built.
        /// </summary>
        private async Task SaveAcceptedResponse()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (string.IsNullOrWhiteSpace(Comment))
                {
                    CommentBorderColor = Color.Red;
                    return;
                }
                Appraisal appraisal = null;
                AppraisalRequest agreedOnMetaData = new AppraisalRequest();
                // If one of these getters throws, the remaining assignments in this block are
                // skipped and those fields keep their defaults, but the request is still built and
                // sent.
                try
                {
                    agreedOnMetaData.MachineName = GetDeviceInfo();
                    agreedOnMetaData.RemoteIp = GetIP();
                    agreedOnMetaData.OsVersion = GetDeviceOS();
                }
                catch (Exception ex)
                {

                }
                // TimeZoneInfo.ToString returns the zone's display name.
                agreedOnMetaData.TimeZoneName = TimeZoneInfo.Local.ToString();
                agreedOnMetaData.Id = Appraisal.AppraisalId;
                // Local and UTC times come from two separate clock reads, so they can differ by a
                // few ticks.
                agreedOnMetaData.TimeLocal = DateTime.Now;
                agreedOnMetaData.TimeUTC = DateTime.UtcNow;
                agreedOnMetaData.Comment = Comment;

                // appraisal is set only when InvokeAsync passes a result to the callback, and it
                // stays null otherwise, which is treated as a failure below.
                await InvokeAsync(async () => await _crewService.SaveAppraisalAccepted(agreedOnMetaData, GetCurrentCancellationToken()),
           result =>
           {
               appraisal = result;
           });
                // A non-null reply shows the success status. A null reply shows "Try Again" and
                // sets UpdateFailed.
                if (appraisal != null)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = "Appraisal accepted Successfully";
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = "Try Again";
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Mirrors SaveAcceptedResponse but calls SaveAppraisalRejected and shows the rejection
        /// message on success.
        /// </summary>
        private async Task SaveRejectedResponse()
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }

                if (string.IsNullOrWhiteSpace(Comment))
                {
                    CommentBorderColor = Color.Red;
                    return;
                }
                Appraisal appraisal = null;
                AppraisalRequest agreedOnMetaData = new AppraisalRequest();
                // The OS version is read before the IP here, so a throw from GetDeviceOS leaves
                // both it and RemoteIp unset.
                try
                {
                    agreedOnMetaData.MachineName = GetDeviceInfo();
                    agreedOnMetaData.OsVersion =GetDeviceOS();
                    agreedOnMetaData.RemoteIp = GetIP();
                }
                catch (Exception ex)
                {

                }
                agreedOnMetaData.TimeZoneName = TimeZoneInfo.Local.ToString();
                agreedOnMetaData.Id = Appraisal.AppraisalId;
                agreedOnMetaData.TimeLocal = DateTime.Now;
                agreedOnMetaData.TimeUTC = DateTime.UtcNow;
                agreedOnMetaData.Comment = Comment;

                // As in the accept path, a null or missing result falls through to the "Try Again"
                // branch.
                await InvokeAsync(async () => await _crewService.SaveAppraisalRejected(agreedOnMetaData, GetCurrentCancellationToken()),
                             result =>
                             {
                                 appraisal = result;
                             });

                if (appraisal != null)
                {
                    StatusVisibility = true;
                    SuccessVisibility = true;
                    UpdateFailed = false;
                    StatusText = "Appraisal Rejected Successfully";
                }
                else
                {
                    StatusVisibility = true;
                    SuccessVisibility = false;
                    UpdateFailed = true;
                    StatusText = "Try Again";
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Hides the status panel and goes back one page. Navigation errors are reported through
        /// the exception service, with IsPopUpDisplayed raised only while that report runs.
        /// </summary>
        private async Task CloseStatusCommandAction()
        {
            try
            {
                // Busy is cleared before navigating and again afterwards, so the method always
                // ends with Busy false, whether or not navigation threw.
                Busy = false;
                StatusVisibility = false;
                await Navigation.GoBackAsync();
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            Busy = false;
        }
    }
}
