using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// The members the other pieces of the home page view model call but none of them holds: the
    /// command handlers, the summary loaders started by GetSeafarerBio and the helpers that apply
    /// their results.
    /// </summary>
    public partial class HomePageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Height of one task row in the offline task lists.
        /// </summary>
        private const int TaskRowHeight = 45;

        /// <summary>
        /// Results of the summary loaders started by GetSeafarerBio; each is reset before its
        /// loader runs.
        /// </summary>
        private CrewProfile crewProfile;
        private List<PencilledAssignments> nanSummaryList;
        private AcceptedNextAssignment nextAssignment;
        private DocumentSummary documentSummary;

        private bool _vLoyaltyAccessDetails;
        private string _vLoyaltySetupMessage;
        private bool _guestUserValidation;

        public bool VLoyaltyAccessDetails
        {
            get => _vLoyaltyAccessDetails;
            set => SetProperty(ref _vLoyaltyAccessDetails, value);
        }

        public string VLoyaltySetupMessage
        {
            get => _vLoyaltySetupMessage;
            set => SetProperty(ref _vLoyaltySetupMessage, value);
        }

        public bool GuestUserValidation
        {
            get => _guestUserValidation;
            set => SetProperty(ref _guestUserValidation, value);
        }

        /// <summary>
        /// Opens the accepted next assignment card (AssignmentInformationView binds it).
        /// </summary>
        public DelegateCommand NavigateToAcceptedNextAssignmentCommand =>
            _navigateToAcceptedNextAssignmentCommand ?? (_navigateToAcceptedNextAssignmentCommand = new DelegateCommand(async () => await NavigateToAcceptedNextAssignment(),
              () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// The first visit clears the pages under the home page (the login and consent pages),
        /// then every visit loads the dashboard.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (!_isStackClearingStarted)
            {
                _isStackClearingStarted = true;
                ClearAllNavigationStack();
            }

            await RefreshHomePage(false);
        }

        #region Command handlers

        /// <summary>
        /// The task summary view has already opened the tapped group, so the other groups close and
        /// one list shows at a time. A category name ("OnBoarding", "Other" or "Completed") opens or
        /// closes that offline list instead.
        /// </summary>
        private void ShowTasksList(object taskGroup)
        {
            if (taskGroup is TaskSummary openedGroup)
            {
                foreach (var group in TaskSummary?.Where(x => x != openedGroup && x.IsTaskVisible) ?? Enumerable.Empty<TaskSummary>())
                {
                    group.IsTaskVisible = false;
                    group.TaskHeightList = 0;
                    group.IconRotation = Rotate0Degree;
                }
                return;
            }

            switch (taskGroup as string)
            {
                case "OnBoarding":
                    OnboardListVisibility = !OnboardListVisibility;
                    OnBoardArrowRotation = OnboardListVisibility ? Rotate180Degree : Rotate0Degree;
                    OnboardListViewHeightRequest = OnboardListVisibility ? (LstAllOnBoardingTasks?.Count ?? 0) * TaskRowHeight : 0;
                    break;
                case "Other":
                    OtherTaskListVisibility = !OtherTaskListVisibility;
                    OtherTaskArrowRotation = OtherTaskListVisibility ? Rotate180Degree : Rotate0Degree;
                    OtherTaskListViewHeightRequest = OtherTaskListVisibility ? (LstAllOtherTasks?.Count ?? 0) * TaskRowHeight : 0;
                    break;
                case "Completed":
                    CompletedListVisibility = !CompletedListVisibility;
                    CompletedTaskArrowRotation = CompletedListVisibility ? Rotate180Degree : Rotate0Degree;
                    CompletedListViewHeightRequest = CompletedListVisibility ? (LstAllCompletedTasks?.Count ?? 0) * TaskRowHeight : 0;
                    break;
            }
        }

        /// <summary>
        /// A task tapped in a summary group (UserTaskDetail) or in an offline list (Tasks) opens its
        /// detail page.
        /// </summary>
        private void SelectedTask(object task)
        {
            if (task is UserTaskDetail taskDetail)
            {
                NavigateToTaskDetailsPage(UserTaskDetail.ToTasks(taskDetail));
            }
            else if (task is Tasks tasks)
            {
                NavigateToTaskDetailsPage(tasks);
            }
        }

        /// <summary>
        /// The campaign card passes its whole item: the campaign page gets the task and its
        /// campaign data.
        /// </summary>
        private async void SelectedCampaignTask(object campaignTask)
        {
            if (campaignTask is UserTaskDetail taskDetail)
            {
                var param = new NavigationParameters
                {
                    { "SelectedItem", UserTaskDetail.ToTasks(taskDetail) },
                    { CommonStringResources.CampaignDetail, taskDetail.CampaignData }
                };
                await NavigateFromHome(PageLibrary.CampaignDetailsPage, param);
            }
        }

        private async void NavigateToTaskDetailsPage(Tasks task)
        {
            await NavigateFromHome(PageLibrary.UserTasksDetailPage, new NavigationParameters { { "SelectedItem", task } });
        }

        /// <summary>
        /// Opens the first pending assignment offer.
        /// </summary>
        private async Task PencilledAssignment()
        {
            if (FirstPencilledAssignment != null)
            {
                await NavigateFromHome(PageLibrary.NewAssignmentPage, new NavigationParameters { { "PencilledAssignment", FirstPencilledAssignment } });
            }
        }

        /// <summary>
        /// The current (or embarking) assignment card opens its port agent details.
        /// </summary>
        private Task NextAssigmentInfo()
        {
            return PortAgentDetailsPage();
        }

        private async Task NavigateToAcceptedNextAssignment()
        {
            if (AcceptedNextAssignment != null)
            {
                await NavigateFromHome(PageLibrary.AcceptedNextAssignmentDetailPage, new NavigationParameters { { "AcceptedNextAssignment", AcceptedNextAssignment } });
            }
        }

        /// <summary>
        /// Opens the travel shown on the home page; a Fly2C booking is reloaded by its id.
        /// </summary>
        private async Task NavigateToTravelDetailPage()
        {
            if (FirstOrDefaultTravelResponse == null)
            {
                return;
            }

            var param = new NavigationParameters
            {
                { "TravelTask", FirstOrDefaultTravelResponse },
                { NavigationParams.TravelTaskId, FirstOrDefaultTravelResponse.TravelId }
            };
            if (fly2CTravel != null && fly2CTravel.TriId == FirstOrDefaultTravelResponse.TravelId)
            {
                param.Add("Fly2C", "true");
            }
            await NavigateFromHome(PageLibrary.TravelDetailsPage, param);
        }

        private Task NavigateToMobileAppMessagePage()
        {
            return NavigateFromHome(PageLibrary.MobileAppMessagePage, new NavigationParameters());
        }

        /// <summary>
        /// The profile set-up card opens the checklist with the profile the home page loaded.
        /// </summary>
        private Task NavigateToProfileChecklistPage()
        {
            return NavigateFromHome(PageLibrary.ProfileChecklistPage, new NavigationParameters { { "CrewProfile", crewProfile } });
        }

        /// <summary>
        /// Pushes a page over the home page, in the way PortAgentDetailsPage does.
        /// </summary>
        private async Task NavigateFromHome(string pageName, NavigationParameters param)
        {
            try
            {
                if (App.IsSessionOut)
                {
                    return;
                }
                Busy = true;
                await Navigation.NavigateAsync(pageName, param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
            finally
            {
                Busy = false;
            }
        }

        #endregion

        #region Summary loaders

        private async Task GetCampaignTasks(bool onPullToRefresh)
        {
            Result<List<UserTaskDetail>> campaigns = null;
            await InvokeAsync(() => _taskService.GetTaskCampaignDetails(!_cached, GetCurrentCancellationToken()), result => campaigns = result,
                leaveBusyFlagAlone: true);
            CampaignSummary = campaigns?.Results;
            SelectedCampaignIndex = 0;
        }

        /// <summary>
        /// Loads the current assignment, which rebuilds the assignment summary, then the profile
        /// checklist (crewProfile, reset with it) that the profile set-up card counts.
        /// </summary>
        private async Task GetPastAndCurrentAssignment()
        {
            await GetCurrentAssignment();
            await InvokeAsync(() => _crewService.GetCrewProfileCheckList(!_cached, GetCurrentCancellationToken()), result => crewProfile = result,
                leaveBusyFlagAlone: true);
            if (crewProfile != null)
            {
                // The checklist's personal items and its documents, as the checklist page lists them.
                var items = new[] { crewProfile.ProfilePic, crewProfile.PrimaryMobile, crewProfile.SocialSecurityAndTax, crewProfile.PPE, crewProfile.Availability,
                    crewProfile.NextOfKin, crewProfile.Addresses, crewProfile.PlaceOfBirth, crewProfile.MaritalStatus, crewProfile.PhysicalCharacteristics,
                    crewProfile.InternationalAirport }.Concat(crewProfile.Documents?.Where(d => !string.IsNullOrWhiteSpace(d.DocumentId)).Select(d => d.IsCompleted)
                    ?? Enumerable.Empty<bool>()).ToList();
                ProfileChecklistTitle = Resources.SeafarerResources.ProfileSetUp;
                SetupCheckListCount = $"{items.Count(done => done)}/{items.Count}";
                SetupCheckListColor = items.All(done => done) ? Color.Green : Color.FromHex("#DE1B09");
            }
            ShowProfileSetup = crewProfile != null;
        }

        /// <summary>
        /// Pending assignment offers: the first one is shown on the home page.
        /// </summary>
        private async Task GetNanSummaryList()
        {
            await InvokeAsync(() => _crewService.GetNANSummaryList(!_cached, GetCurrentCancellationToken()), result => nanSummaryList = result,
                leaveBusyFlagAlone: true);
            if (SeafarerBio != null)
            {
                SeafarerBio.NANSummaryList = nanSummaryList;
            }
            pencilledAssignment = nanSummaryList;
            AssignmentCount = pencilledAssignment?.Count ?? 0;
            DisplayFirstNextAssignment();
        }

        /// <summary>
        /// Every pencilled assignment of the crew member, stored for the offline home page.
        /// </summary>
        private async Task GetPencilledAssignments()
        {
            List<PencilledAssignments> pencilledAssignments = null;
            await InvokeAsync(() => _crewingService.GetPencilledAssignments(new PencilledInput(), GetCurrentCancellationToken()), result => pencilledAssignments = result,
                leaveBusyFlagAlone: true);
            if (pencilledAssignments != null)
            {
                await _settingService.SaveAllPencilledAssignments(pencilledAssignments);
            }
        }

        private async Task GetNextAssignmentSummary()
        {
            await InvokeAsync(() => _crewService.GetNextAssignment(!_cached, GetCurrentCancellationToken()), result => nextAssignment = result,
                leaveBusyFlagAlone: true);
            if (SeafarerBio != null)
            {
                SeafarerBio.NextAssignment = nextAssignment;
            }
            AcceptedNextAssignment = nextAssignment;
            SetPolicy();
        }

        /// <summary>
        /// The staff document upload summary (expired, expiring, validating, missing scans).
        /// </summary>
        private Task GetStaffUploadSummary()
        {
            return GetDocumentsSummary();
        }

        private void UpdateDocumentSummary(DocumentSummary summary)
        {
            documentSummary = summary;
            if (SeafarerBio != null)
            {
                SeafarerBio.DocumentSummary = summary;
            }
            DocumentSummary = summary;
            ShowDocumentSummary = summary != null;
        }

        private async void UpdateCurrentAssignment(Assignment currentAssignment)
        {
            try
            {
                if (SeafarerBio != null)
                {
                    await SetHomePageProperties(currentAssignment);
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
        /// Shows the task groups, and keeps their tasks for the offline home page.
        /// </summary>
        private async void UpdateTaskSummary(Result<List<UserTaskGroup>> taskSummary)
        {
            var groups = taskSummary?.Results;
            TaskSummary = groups?.Select(UserTaskGroup.ToTaskSummary).ToList();
            NoTaskMessage = !(TaskSummary?.Count > 0);
            if (groups == null)
            {
                return;
            }

            try
            {
                var tasks = groups.Where(x => x.Tasks != null).SelectMany(x => x.Tasks).Select(UserTaskDetail.ToTasks).ToList();
                tasks.ForEach(x => x.CrewId = SeafarereCrewID);
                LstAllTask = tasks;
                CatergorizeTasks(tasks);
                await _settingService.SaveAllTaskList(tasks);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Splits the tasks into completed, cancelled, open grouped ("on boarding") and other open
        /// tasks.
        /// </summary>
        private void CatergorizeTasks(List<Tasks> tasks)
        {
            tasks = tasks ?? new List<Tasks>();
            var openTasks = tasks.Where(x => x.Status == (int)Models.Enums.Status.Open).ToList();
            LstAllOnBoardingTasks = openTasks.Where(x => !string.IsNullOrWhiteSpace(x.TaskGroupDescription)
                && !x.TaskGroupDescription.Equals(TaskGroupType.Other.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
            LstAllOtherTasks = openTasks.Except(LstAllOnBoardingTasks).ToList();
            LstAllCompletedTasks = tasks.Where(x => x.Status == (int)Models.Enums.Status.Completed).ToList();

            OnboardingTasksCount = LstAllOnBoardingTasks.Count.ToString();
            OtherTasksCount = LstAllOtherTasks.Count.ToString();
            CompletedTasksCount = LstAllCompletedTasks.Count.ToString();
            CancelledTasksCount = tasks.Count(x => x.Status == (int)Models.Enums.Status.Cancelled).ToString();
        }

        private void DisplayFirstNextAssignment()
        {
            FirstPencilledAssignment = pencilledAssignment?.FirstOrDefault();
        }

        /// <summary>
        /// The policy signing state of the accepted next assignment.
        /// </summary>
        private void SetPolicy()
        {
            var policy = AcceptedNextAssignment?.Policies?.FirstOrDefault();
            IsPolicyAvailable = policy != null;
            if (policy != null)
            {
                PolicyTitle = $"{policy.SIGNED}/{policy.TOTAL}";
                PolicyIconColor = policy.ISCOMPLETED == 1 ? Color.Green : Color.Orange;
                PolicyAccessKey = policy.SFK_AccessKey;
            }
        }

        /// <summary>
        /// The earliest coming Fly2C booking of the stored travels, or null (always null offline).
        /// </summary>
        private async Task<Fly2cTravelResponse> GetFly2CTravelAsync()
        {
            var travelIds = TravelResponsesFromDb?.Select(x => x.TravelId).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            if (travelIds == null || travelIds.Length == 0)
            {
                return null;
            }

            List<Fly2cTravelResponse> fly2CTravels = null;
            await InvokeAsync(() => _travelService.GetFly2CTravelDetails(travelIds, GetCurrentCancellationToken()), result => fly2CTravels = result,
                leaveBusyFlagAlone: true);
            return fly2CTravels?.Where(x => x.DepartureDateTime >= DateTime.Now).OrderBy(x => x.DepartureDateTime).FirstOrDefault();
        }

        /// <summary>
        /// Shows a Fly2C booking as the home page travel, as the travel details page does.
        /// </summary>
        private void SetTravelReponseForFly2C(Fly2cTravelResponse travelResponseFly2C)
        {
            var travelBookingStatus = (TravelBookingStatus)travelResponseFly2C.BookingStatus;
            FirstOrDefaultTravelResponse = new Models.TravelResponse
            {
                BookingStatusDescription = travelBookingStatus.GetEnumAttribute()?.Name,
                TravelProviderName = TravelProvider.Fly2C.GetEnumAttribute()?.Name,
                BookingReference = travelResponseFly2C.PNR,
                From = travelResponseFly2C.From,
                To = travelResponseFly2C.To,
                TravelId = travelResponseFly2C.TriId,
                DepartureDate = travelResponseFly2C.DepartureDateTime,
                ArrivalDate = travelResponseFly2C.ArrivalDateTime
            };
        }

        /// <summary>
        /// The safety lookups SaveSafetyObservationLookUpData also fetches through the security
        /// service (codes as in GetSafetyUnSafeTooltip), stored for offline reports.
        /// </summary>
        private Task GetAndSavePotentialConsequenceList()
        {
            return GetPotentialConsequences();
        }

        private async Task GetAndSaveOperationList()
        {
            List<SafetyOperation> operations = null;
            await InvokeAsync(() => _securityService.GetSafetyOperation(GetCurrentCancellationToken(), "NMOP"), result => operations = result,
                leaveBusyFlagAlone: true);
            if (operations != null && operations.Any())
            {
                await _settingService.SaveSafetyOperations(operations);
            }
        }

        private async Task GetAndSaveUnSafeActList()
        {
            List<SafetyUnsafeAct> unsafeActs = null;
            await InvokeAsync(() => _securityService.GetUnsafeAct(GetCurrentCancellationToken(), "DCSA"), result => unsafeActs = result,
                leaveBusyFlagAlone: true);
            if (unsafeActs != null && unsafeActs.Any())
            {
                await _settingService.SaveSafetyUnsafeAct(unsafeActs);
            }
        }

        #endregion
    }
}
