/*
 * Loads the crew member's planned assignments when the page is navigated to and lets the view show
 * them only when at least one comes back. Tapping a row maps its Assignment into an
 * AcceptedNextAssignment and opens the detail page with a title chosen from the assignment order.
 * Tapping mobilisation guidance copies it into a content model and opens the content details page.
 * Load and navigation failures are logged silently, with IsPopUpDisplayed set true for the
 * duration of the logging call.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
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
    /// View model for the planned assignments list; each row opens assignment details or
    /// mobilisation guidance content.
    /// </summary>
    public class PlannedAssignmentsPageViewModel : SeafarerBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor; it is the single source of the planned assignment list.
        /// </summary>
        private ICrewService _crewService;
        private List<Assignment> _plannedAssignments;
        private DelegateCommand<MobilisationGuidance> _mobilizationTapCommand;
        private DelegateCommand<Assignment> _navigateToAcceptedNextAssignmentDetailPageCommand;
        /// <summary>
        /// Starts false, so the list stays hidden until the setter of PlannedAssignments receives a
        /// non-empty result.
        /// </summary>
        private bool _isPlannedAssignmentsVisible;

        #endregion

        #region Constructors

        public PlannedAssignmentsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator,
                                               ICrewService crewService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Any change to the list also updates visibility: a non-empty list clears the no-records
        /// message and shows the list, while null or empty hides it.
        /// </summary>
        public List<Assignment> PlannedAssignments
        {
            get => _plannedAssignments;
            set
            {
                // SetProperty returns false when the same reference is assigned, so visibility is
                // not re-evaluated in that case.
                if (SetProperty(ref _plannedAssignments, value))
                {
                    if (value != null && value.Any())
                    {
                        NoRecordsMessage = string.Empty;
                        IsPlannedAssignmentsVisible = true;
                    }
                    else
                    {
                        // NoRecordsMessage is left unchanged on this path, so an empty or null
                        // result shows whatever message text is already set.
                        IsPlannedAssignmentsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Created lazily on first access and then reused; it has no can-execute predicate, so it
        /// is always enabled and simply forwards the tapped guidance, which may be null.
        /// </summary>
        public DelegateCommand<MobilisationGuidance> MobilizationTapCommand => _mobilizationTapCommand ?? (_mobilizationTapCommand = new DelegateCommand<MobilisationGuidance>(async (obj) => await MobilizationDocumentAsync(obj)));

        public bool IsPlannedAssignmentsVisible { get => _isPlannedAssignmentsVisible; set => SetProperty(ref _isPlannedAssignmentsVisible, value); }

        /// <summary>
        /// Built the same lazy way; the tapped Assignment is passed straight through, and the null
        /// check happens in the handler.
        /// </summary>
        public DelegateCommand<Assignment> NavigateToAcceptedNextAssignmentDetailPageCommand =>
            _navigateToAcceptedNextAssignmentDetailPageCommand ?? (_navigateToAcceptedNextAssignmentDetailPageCommand = new DelegateCommand<Assignment>(async (assignment) => await NavigateToAcceptedNextAssignmentDetailPageAsync(assignment)));

        #endregion

        #region Methods

        /// <summary>
        /// Called from OnNavigatedTo on each navigation to the page, so returning to the page
        /// reloads the list from the service.
        /// </summary>
        private async Task GetPlannedAssignmentsAsync()
        {
            try
            {
                // Assigning through the property setter is what drives IsPlannedAssignmentsVisible
                // and NoRecordsMessage.
                await InvokeAsync(async () => await _crewService.GetPlannedAssignment(GetCurrentCancellationToken()), result => PlannedAssignments = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: true);
                IsPopUpDisplayed = false;
            }
        }

        private async Task NavigateToAcceptedNextAssignmentDetailPageAsync(Assignment assignment)
        {
            try
            {
                // Does nothing if the session has expired or no assignment was passed in.
                if (App.IsSessionOut || assignment == null)
                    return;

                // Mapping comes first because the navigation parameters carry the mapped object,
                // while the title is still decided from the original assignment.
                AcceptedNextAssignment acceptedNextAssignment = MappedAcceptedNextAssignment(assignment);
                NavigationParameters parameters = GetAcceptedNextAssignmentDetailPageNavParameters(assignment, acceptedNextAssignment);

                // Navigation only happens after both the mapping and the parameter building
                // succeed; an exception in either is caught below and the page does not change.
                await Navigation.NavigateAsync("AcceptedNextAssignmentDetailPage", parameters);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: true);
                IsPopUpDisplayed = false;
            }
        }

        private NavigationParameters GetAcceptedNextAssignmentDetailPageNavParameters(Assignment assignment, AcceptedNextAssignment acceptedNextAssignment)
        {
            // The page is titled as the next assignment only when AssignmentOrder is 1; every
            // other order is titled as upcoming.
            string acceptedNextAssignmentDetailPageTitle = assignment.AssignmentOrder == 1 ? SeafarerResources.NextAssignmentText : SeafarerResources.UpcomingAssignmentText;
            // The receiving page reads these values back by these exact key strings, so renaming a
            // key here breaks the lookup there.
            NavigationParameters parameters = new NavigationParameters
            {
                { "AcceptedNextAssignment", acceptedNextAssignment },
                { "AcceptedNextAssignmentDetailPageTitle", acceptedNextAssignmentDetailPageTitle }
            };
            return parameters;
        }

        private AcceptedNextAssignment MappedAcceptedNextAssignment(Assignment assignment)
        {
            // StartIn is the whole number of days from today's date to StartDate, with the
            // fraction dropped: a start three and a half days ahead gives 3, and a start in the
            // past gives a negative number. ContractDuration shows both dates as two-digit day,
            // full month name and four-digit year joined by " - ", and the month name follows the
            // current culture.
            AcceptedNextAssignment nextAssignment = new AcceptedNextAssignment
            {
                AcceptedDate = assignment.ResponseDate,
                AdditionalInfo = assignment.AssignmentNotificationNotes,
                ClientName = assignment.VesselClient,
                EndDate = assignment.EndDate,
                RankDescription = assignment.RankDescription,
                StartDate = assignment.StartDate,
                StartIn = (assignment.StartDate - DateTime.Now.Date).Days,
                VesId = assignment.VesselId,
                VesselName = assignment.VesselName,
                VesselType = assignment.VesselType,
                AgentName = assignment.AgentName,
                AgentEmail = assignment.AgentEmail,
                CompanyTelephone = assignment.CompanyTelephone,
                EmbarkationPortName = assignment.EmbarkationPortName,
                LineUpComment = assignment.LineUpComment,
                SetId = assignment.SetId,
                AttachmentCount = assignment.AttachmentCount,
                ContractList = assignment.ContractList,
                ContractCount = assignment.ContractCount,
                SVL_JobCode = assignment.SVL_JobCode,
                SVL_CostCentre = assignment.SVL_CostCentre,
                ContractDuration = assignment.StartDate.ToString("dd MMMM yyyy") + " - " + assignment.EndDate.ToString("dd MMMM yyyy"),
                MobilisationGuidance = assignment.MobilisationGuidance,
                CBA = assignment.CBA,
                ShowCBA = assignment.ShowCBA,
                LetterOfGuaranteeId = assignment.LetterOfGuaranteeId
            };
            return nextAssignment;
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // The base handler runs first, before the keys below are localised and the list is
            // loaded.
            base.OnNavigatedTo(parameters);
            // Labels are localised before the list loads so the no-records text is ready if the
            // list comes back empty.
            List<string> keys = new List<string>
            {
                "PlannedAssignments",
                "NoRecordsFound"
            };

            SetSelectedLanguageByKey(keys);
            // OnNavigatedTo is async void, so nothing awaits this call from outside;
            // GetPlannedAssignmentsAsync catches its own exceptions so they do not escape
            // unobserved.
            await GetPlannedAssignmentsAsync();
        }

        /// <summary>
        /// Copies the guidance into the content model used by the content details page; a null
        /// argument does nothing.
        /// </summary>
        private async Task MobilizationDocumentAsync(MobilisationGuidance mobilisationGuidance)
        {
            if (mobilisationGuidance != null)
            {
                // Id, CmsId, CdnHash, Token and the date range are copied one by one into a new
                // object, so the guidance item bound to the row is not changed by the content
                // page.
                CrwContentManagementData contentManagementData = new CrwContentManagementData();
                contentManagementData.Id = mobilisationGuidance.Id;
                contentManagementData.CmsId = mobilisationGuidance.CmsId;
                contentManagementData.CdnHash = mobilisationGuidance.CdnHash;
                contentManagementData.StartDate = mobilisationGuidance.StartDate;
                contentManagementData.Token = mobilisationGuidance.Token;
                contentManagementData.EndDate = mobilisationGuidance.EndDate;

                // Summary is only created when the source has one, so the details page may receive
                // a null Summary.
                if (mobilisationGuidance.Summary != null)
                {
                    contentManagementData.Summary = new CmsSummary();
                    contentManagementData.Summary.Title = mobilisationGuidance.Summary.Title;
                    contentManagementData.Summary.Summary = mobilisationGuidance.Summary.summary;
                    contentManagementData.Summary.ImageUri = mobilisationGuidance.Summary.ImageUri;
                }

                // The page title is a fixed English literal rather than a SeafarerResources value,
                // so it does not change with the selected language.
                NavigationParameters param = new NavigationParameters();
                param.Add("CmsMenuItem", contentManagementData);
                param.Add("PageTitle", "Mobilisation Guidance");

                // Unlike the assignment command, this navigation has no try/catch, so an exception
                // here is not passed to the exception service.
                await Navigation.NavigateAsync("CmsContentDetailsPage", param);
            }
        }

        #endregion
    }
}
