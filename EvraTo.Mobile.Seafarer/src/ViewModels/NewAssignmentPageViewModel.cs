/*
 * Drives the page where a seafarer reviews a pencilled assignment offer and then accepts or
 * rejects it. On navigation it loads availability details first, then reloads the assignment from
 * the crew service by its crew assignment id, formats the expiry and calls
 * AddReadReceiptPencilledAssignment. Accepting opens a letter-of-intent popup whose confirm
 * command sends an optional note. Rejecting opens a popup of single-choice reason switches, maps
 * the chosen switch to a server reason id and submits it. After a successful reject, missing or
 * past availability offers a jump to the availability page; otherwise both paths return to the
 * home page with the summary-page flag set.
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
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Busy, IsPopUpDisplayed, Exception, Navigation and InvokeAsync come from the base view model.
    /// Both submit commands check Busy, so a submit cannot start while a call that set Busy is
    /// still running.
    /// </summary>
    public class NewAssignmentPageViewModel : SeafarerBaseViewModel
    {
        private readonly ICrewService _crewService;
        private readonly INavigationService _navigationService;
        private readonly ICrewingService _crewingService;
        private readonly IPageDialogService _dialogService;
        private readonly ISettingService _settingService;

        #region Private Variables

        /// <summary>
        /// Backing fields for the lazily created commands. Accept and ClosePopUp both toggle
        /// IsAcceptSelected, and Decline and RejectPopupClose both toggle IsRejectSelected, so each
        /// popup opens and closes through the same swap method.
        /// </summary>
        private DelegateCommand _acceptCommand;
        private DelegateCommand _declineCommand;
        private DelegateCommand _closePopUpCommand;
        /// <summary>
        /// UnderstandCommand can run only when not Busy and CharCount is below 255.
        /// RejectSubmitCommand can run only when not Busy and one of availability, contract
        /// duration, rank or vessel is on, or Other is on with non-blank OtherText. Both
        /// re-evaluate through ObservesProperty as these properties change.
        /// </summary>
        private DelegateCommand _understandCommand;
        private DelegateCommand _rejectPopupCloseCommand;
        private DelegateCommand _rejectSubmitCommand;
        /// <summary>
        /// Starts as the object passed in navigation parameters and is replaced by the service
        /// result in GetPencilledAssignment. Its CrewAssignmentId is used by both the accept and
        /// the reject call.
        /// </summary>
        private PencilledAssignments _pencilledAssignment;
        private bool _isAcceptSelected;
        private bool _isRejectSelected;
        /// <summary>
        /// Hold the last accept and reject responses, which are checked for their
        /// ResponseTypeDescription right after each call.
        /// </summary>
        private AcceptRejectPencilledAssignmentResponse _acceptResponse;
        private AcceptRejectPencilledAssignmentResponse _declineResponse;
        /// <summary>
        /// The five reason switches act as a single-choice group through ResetOtherSwitch.
        /// </summary>
        private bool _availabilitySwitch;
        private bool _contractDurationSwitch;
        private bool _rankSwitch;
        private bool _vesselSwitch;
        private bool _otherSwitch;
        private string _otherText;
        private int _CharCount;
        private string _notes;
        /// <summary>
        /// Created once and reused; only its note is set before each accept call.
        /// </summary>
        private AcceptPencilledInput _acceptInput = new AcceptPencilledInput();
        private AvailabilityResponse _availabilityResponse;
        /// <summary>
        /// Read from navigation parameters when the key is present and stays false otherwise.
        /// </summary>
        private bool IsFromNotificationMessage;
        #endregion

        #region Constructor

        /// <summary>
        /// exService, securityService, navigationService and eventAggregator go to the base class;
        /// the navigation service is also kept locally.
        /// </summary>
        public NewAssignmentPageViewModel(IExceptionService exService, ISecurityService securityService,
            INavigationService navigationService, ICrewService crewService,
            IEventAggregator eventAggregator, IAppSettings appSettings,
            IPageDialogService pageDialogService,
            ICrewingService crewingService, ISettingService settingService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _dialogService = pageDialogService;
            _crewingService = crewingService;
            _navigationService = navigationService;
            _settingService = settingService;
            _crewService = crewService;
        }
        #endregion

        #region Public Properties

        public PencilledAssignments PencilledAssignment
        {
            get { return _pencilledAssignment; }
            set { SetProperty(ref _pencilledAssignment, value); }
        }

        /// <summary>
        /// Gets or sets to make visible the Letter of intent popup
        /// </summary>
        public bool IsAcceptSelected
        {
            get { return _isAcceptSelected; }
            set { SetProperty(ref _isAcceptSelected, value); }
        }

        /// <summary>
        /// Turning a switch on clears the other four. Turning it off clears only this one, so all
        /// five can be off at once, which disables RejectSubmitCommand unless Other has text.
        /// </summary>
        public bool AvailabilitySwitch
        {
            get { return _availabilitySwitch; }
            set
            {
                SetProperty(ref _availabilitySwitch, value);
                if (AvailabilitySwitch) ResetOtherSwitch(SelectedSwitchEnum.availability);
            }
        }

        public bool ContractDurationSwitch
        {
            get { return _contractDurationSwitch; }
            set
            {
                SetProperty(ref _contractDurationSwitch, value);
                if (ContractDurationSwitch) ResetOtherSwitch(SelectedSwitchEnum.contractDuration);
            }
        }

        /// <summary>
        /// Gets or sets to make visible the reject popup
        /// </summary>
        public bool IsRejectSelected
        {
            get { return _isRejectSelected; }
            set { SetProperty(ref _isRejectSelected, value); }
        }

        public bool RankSwitch
        {
            get { return _rankSwitch; }
            set
            {
                SetProperty(ref _rankSwitch, value);
                if (RankSwitch) ResetOtherSwitch(SelectedSwitchEnum.rank);
            }
        }

        public bool VesselSwitch
        {
            get { return _vesselSwitch; }
            set
            {
                SetProperty(ref _vesselSwitch, value);
                if (VesselSwitch) ResetOtherSwitch(SelectedSwitchEnum.vessel);
            }
        }

        public bool OtherSwitch
        {
            get { return _otherSwitch; }
            set
            {
                SetProperty(ref _otherSwitch, value);
                if (OtherSwitch) ResetOtherSwitch(SelectedSwitchEnum.others);
            }
        }

        /// <summary>
        /// Free text for the Other reason. GetRejectReasons sends it as the reject note whichever
        /// switch is chosen.
        /// </summary>
        public string OtherText
        {
            get { return _otherText; }
            set { SetProperty(ref _otherText, value); }
        }

        public int CharCount { get => _CharCount; set => SetProperty(ref _CharCount, value); }

        /// <summary>
        /// Each change updates CharCount, which keeps UnderstandCommand disabled at 255 characters
        /// or more.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set { SetProperty(ref _notes, value); CharCount = value.Length; }
        }

        /// <summary>
        /// To dispaly the Availability Response
        /// </summary>
        public AvailabilityResponse AvailabilityResponse
        {
            get { return _availabilityResponse; }
            set { SetProperty(ref _availabilityResponse, value); }
        }

        /// <summary>
        /// Gets the accept command
        /// </summary>
        public DelegateCommand AcceptCommand => _acceptCommand ?? (_acceptCommand = new DelegateCommand(LetterOfIntentVisibilitySwap));

        /// <summary>
        /// Gets the decline command
        /// </summary>
        public DelegateCommand DeclineCommand => _declineCommand ?? (_declineCommand = new DelegateCommand(WhyNotVisibilitySwap).ObservesProperty(() => Busy));

        /// <summary>
        /// Gets the close popup command
        /// </summary>
        public DelegateCommand ClosePopUpCommand => _closePopUpCommand ?? (_closePopUpCommand = new DelegateCommand(LetterOfIntentVisibilitySwap));

        /// <summary>
        /// Gets the understand command
        /// </summary>
        public DelegateCommand UnderstandCommand => _understandCommand ?? (_understandCommand = new DelegateCommand(async () => await Understand(), () => !Busy && CharCount < 255).ObservesProperty(() => Busy).ObservesProperty(() => CharCount));

        /// <summary>
        /// Gets the reject popup close command
        /// </summary>
        public DelegateCommand RejectPopupCloseCommand => _rejectPopupCloseCommand ?? (_rejectPopupCloseCommand = new DelegateCommand(WhyNotVisibilitySwap));


        /// <summary>
        /// Gets the reject submit command
        /// </summary>
        public DelegateCommand RejectSubmitCommand => _rejectSubmitCommand ?? (_rejectSubmitCommand = new DelegateCommand(async () => await Decline(), () => !Busy && ((AvailabilitySwitch || ContractDurationSwitch || RankSwitch || VesselSwitch) ||
                                                                                             (OtherSwitch && !string.IsNullOrEmpty(OtherText) && !string.IsNullOrWhiteSpace(OtherText))))
                                                                                                .ObservesProperty(() => Busy).ObservesProperty(() => AvailabilitySwitch).ObservesProperty(() => ContractDurationSwitch).ObservesProperty(() => RankSwitch).ObservesProperty(() => VesselSwitch).ObservesProperty(() => OtherSwitch).ObservesProperty(() => OtherText));
        #endregion

        #region Public Methods
        /// <summary>
        /// The availability call is awaited before the assignment load, so a later reject can check
        /// AvailabilityResponse. As an async void override, it catches its own exceptions and
        /// reports them through the base exception service.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            try
            {
                // Keys for the localized labels this page shows, handed to the base helper.
                List<string> keys = new List<string> { "NewAssignment", "Vesseltype", "ContractPeriod", "Client", "AdditionalInformation", "Accept", "Decline", "LetterOfIntent", "NewAssignmentPopUpContent", "IUnderstand" };
                SetSelectedLanguageByKey(keys);
                if (parameters.ContainsKey("IsFromNotificationMessage"))
                {
                    IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
                }
                await GetAvailabilityDetailAsync();
                if (parameters.ContainsKey("PencilledAssignment"))
                {
                    // The passed assignment is used only for its CrewAssignmentId.
                    // GetPencilledAssignment then replaces it with the copy returned by the crew
                    // service.
                    PencilledAssignment = parameters.GetValue<PencilledAssignments>("PencilledAssignment");
                    if (PencilledAssignment != null)
                    {
                        await GetPencilledAssignment(PencilledAssignment.CrewAssignmentId);
                    }
                }
            }
            catch (Exception ex)
            {
                // IsPopUpDisplayed is raised while the error is reported and lowered afterwards,
                // as around every alert in this class.
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Gets the Assignment details
        /// </summary>
        /// <param name="asnId">Assignment ID</param>
        private async Task<bool> GetPencilledAssignment(string asnId)
        {
            try
            {
                // Without a data connection an alert is shown and false is returned before Busy is
                // set.
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }
                // Busy disables UnderstandCommand and RejectSubmitCommand while the details load.
                Busy = true;
                await InvokeAsync(() => _crewService.GetPencilledAssignmentsByAsnId(asnId, GetCurrentCancellationToken()),
                     result => PencilledAssignment = result);

                // Example: an expiry 2.6 days ahead gives TotalDays 2.6, shown as "3". An expiry
                // 2.6 days past gives -2.6, and Math.Abs also yields "3". Math.Round uses banker's
                // rounding, so 2.5 becomes "2". If parsing fails, RemainingDay is not set.
                double RemainingDay = 0;
                // Formats the expiry as weekday name, two-digit day, full month name and
                // four-digit year.
                PencilledAssignment.OfferExpiryExpectedFormat = PencilledAssignment.OfferExpiry.ToString("dddd, dd MMMM yyyy");
                if (Double.TryParse((PencilledAssignment.OfferExpiry - DateTime.Now).TotalDays.ToString(), out RemainingDay))
                    PencilledAssignment.RemainingDay = Math.Round(Math.Abs(RemainingDay)).ToString();
                // The page binds to the members filled in above.
                RaisePropertyChanged(nameof(PencilledAssignment));
                // A read receipt is recorded each time the details load. Its result is not used,
                // and Busy is cleared on both the success and error paths.
                bool readReceiptResult = await AddReadReceiptPencilledAssignment(PencilledAssignment);
                Busy = false;
            }
            catch (Exception ex)
            {
                Busy = false;
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// To decline the assignments
        /// </summary>
        private async Task Decline()
        {
            // Checks run in order: session, data connection, then the special-character test on
            // Other text. Each failure stops before Busy is set or any call is made. The finally
            // block clears Busy on every exit, including the early return when no reasons came
            // back.
            try
            {
                if (!App.IsSessionOut)
                {
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                        IsPopUpDisplayed = false;
                        return;
                    }

                    // A true result from IsEntryTextValid on the Other text shows the
                    // special-character alert, and the reject is not sent.
                    if (OtherSwitch && IsEntryTextValid(OtherText))
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.SpecialCharacterErrorMsg, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                        return;
                    }

                    Busy = true;

                    var rejectInput = await GetRejectReasons();

                    // GetRejectReasons returns null when the reason list is empty or null, so the
                    // reject is not submitted in that case.
                    if (rejectInput == null) return;

                    await InvokeAsync(() => _crewingService.RejectPencilledAssignments(PencilledAssignment.CrewAssignmentId, rejectInput, GetCurrentCancellationToken()),
                     result => _declineResponse = result);

                    // Compared in lower case, so any casing of "reject" counts as success. Any
                    // other description, or a null response, shows the generic error and leaves
                    // the popup open.
                    if (_declineResponse != null && _declineResponse.ResponseTypeDescription.ToLower() == "reject")
                    {
                        // Example: a FromDate of yesterday, a null FromDate or no availability
                        // data all prompt for an update. A FromDate of today or later goes
                        // straight home.
                        if (IsAvailabilityDateUpdateRequired())
                        {
                            var action = await _dialogService.DisplayActionSheetAsync(SeafarerResources.UpdateAvailabilityDateText, SeafarerResources.CancelText, null, SeafarerResources.ClickToUpdateText);
                            // Choosing update closes the reject popup, opens the availability page
                            // with edit flags and removes the page beneath it. Cancelling or
                            // dismissing falls through to the home navigation.
                            if (action == SeafarerResources.ClickToUpdateText)
                            {
                                WhyNotVisibilitySwap();
                                await NavigateToAvailabilityPageWithParameters();
                                RemovePreviousPage();
                                return;
                            }
                        }
                        NavigationParameters parameters = new NavigationParameters();
                        // Sets the summary-page app flag and passes RefreshPencilledAssignments to
                        // the home page.
                        AppProperties.SetAppProperty<bool>(Key.ChangeSummaryPage, true);
                        parameters.Add("RefreshPencilledAssignments", true);
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot(PageRoot.HomePage), parameters);
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.PencilledAssignmentErrorMsg, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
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

        /// <summary>
        /// Navigate to Availbility Page with parameters
        /// </summary>
        /// <returns>Navigation Task</returns>
        private async Task NavigateToAvailabilityPageWithParameters()
        {
            NavigationParameters parameters = await GetAvailabilityPageNavigationParameters();
            await Navigation.NavigateAsync(PageRoot.AvailabilityPage, parameters);
        }

        /// <summary>
        /// To get the Availability page navigation parameters.
        /// </summary>
        /// <returns>Navigation Parameters</returns>
        private async Task<NavigationParameters> GetAvailabilityPageNavigationParameters()
        {
            // EditAvailabilityDate and RefreshPencilledAssignments are always added. Crew status
            // and availability data are added only when they are present.
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("EditAvailabilityDate", true);
            parameters.Add("RefreshPencilledAssignments", true);
            CrewMemberOverview crewMemberOverView = await GetCrewMemberOverViewFormLocalDatabase();
            if (crewMemberOverView.IsNotNull()) { parameters.Add("CrewCurrentStatus", crewMemberOverView.FriendlyStatus); }
            if (AvailabilityResponse.IsNotNull()) { parameters.Add("AvailabilityResponse", AvailabilityResponse); }
            return parameters;
        }

        /// <summary>
        /// To get the Crew Member Overview from local database
        /// </summary>
        /// <returns>Crew Member Overview</returns>
        private async Task<CrewMemberOverview> GetCrewMemberOverViewFormLocalDatabase()
        {
            // Uses the crew id stored under the "CrewID" application property to look up the
            // overview through the setting service.
            var crewId = GetApplicationPropertyValue("CrewID");
            return await _settingService.GetCrewMemberOverviewByUser(crewId);
        }

        /// <summary>
        /// To accept the assignments
        /// </summary>
        private async Task Understand()
        {
            // Uses the same session and connection guards as Decline. An empty Notes string is
            // sent as null, and a Notes value that was never set also stays null.
            try
            {
                if (!App.IsSessionOut)
                {
                    if (!IsDataConnectionEnabled())
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                        IsPopUpDisplayed = false;
                        return;
                    }
                    Busy = true;
                    _acceptInput.note = _notes == string.Empty ? null : _notes;
                    await InvokeAsync(() => _crewingService.AcceptPencilledAssignments(PencilledAssignment.CrewAssignmentId, _acceptInput, GetCurrentCancellationToken()),
                     result => _acceptResponse = result);

                    // On a case-insensitive "accept" the letter-of-intent popup is closed before
                    // returning to the home page. Any other outcome keeps the popup open and shows
                    // the generic error.
                    if (_acceptResponse != null && _acceptResponse.ResponseTypeDescription.ToLower() == "accept")
                    {
                        IsAcceptSelected = false;
                        AppProperties.SetAppProperty<bool>(Key.ChangeSummaryPage, true);
                        await Navigation.NavigateAsync(PageLibrary.GetPageWithPageRoot(PageRoot.HomePage));
                    }
                    else
                    {
                        IsPopUpDisplayed = true;
                        await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.PencilledAssignmentErrorMsg, SeafarerResources.ButtonOk);
                        IsPopUpDisplayed = false;
                    }
                }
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

        /// <summary>
        /// Get the Availability date
        /// </summary>
        /// <returns>Aailability date</returns>
        private async Task GetAvailabilityDetailAsync()
        {
            // Neither a missing connection nor a failure stops OnNavigatingTo, which goes on to
            // load the assignment. In those cases AvailabilityResponse may stay null, which
            // IsAvailabilityDateUpdateRequired treats as needing an update.
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    await NoInternetConnectionDisplayAlert();
                    return;
                }
                await InvokeAsync(() => _crewingService.GetAvailabilityDetails(GetCurrentCancellationToken()),
                     result => AvailabilityResponse = result);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, true);
                IsPopUpDisplayed = false;
            }
        }

        /// <summary>
        /// Checks wheather availability update is required
        /// </summary>
        /// <returns>Availability update required</returns>
        private bool IsAvailabilityDateUpdateRequired()
        {
            // True when there is no availability data, no FromDate, or a FromDate before today.
            // Comparing Date values ignores the time of day.
            return AvailabilityResponse.IsNull() ||
                   (AvailabilityResponse.IsNotNull() &&
                   (AvailabilityResponse.FromDate.IsNull() || AvailabilityResponse.FromDate.Value.Date < DateTime.Today));
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Controls the letter of intent visiblality
        /// </summary>
        private void LetterOfIntentVisibilitySwap()
        {
            // Toggles rather than sets, so the same method both opens and closes the popup.
            IsAcceptSelected = !IsAcceptSelected;
        }

        /// <summary>
        /// Controls the why not visibility
        /// </summary>
        private void WhyNotVisibilitySwap()
        {
            // Shared by the decline, popup-close and update-availability paths, each of which
            // flips the reject popup's visibility.
            IsRejectSelected = !IsRejectSelected;
        }

        /// <summary>
        /// To capture the reject reasons
        /// </summary>
        private async Task<RejectPencilledInput> GetRejectReasons()
        {
            // Fetches the server's reason list and maps the selected switch to a reason id by
            // substring match on the lower-cased name. For example, the vessel switch picks a
            // reason whose name contains "vessel". If several names match, the last one in the
            // list wins.
            List<RejectReason> rejectReasons = new List<RejectReason>();
            var rejectInput = new RejectPencilledInput();

            await InvokeAsync(() => _crewingService.GetPencilledAssignmentsRejectReasons(GetCurrentCancellationToken()),
                     result => { rejectReasons = result; });

            if (rejectReasons != null && rejectReasons.Count > 0)
            {
                foreach (var rejectReason in rejectReasons)
                {
                    if (AvailabilitySwitch && rejectReason.Name.ToLower().Contains("available"))
                    {
                        rejectInput.rejectReason = rejectReason.Id;
                    }
                    if (ContractDurationSwitch && rejectReason.Name.ToLower().Contains("contract duration"))
                    {
                        rejectInput.rejectReason = rejectReason.Id;
                    }
                    if (RankSwitch && rejectReason.Name.ToLower().Contains("rank"))
                    {
                        rejectInput.rejectReason = rejectReason.Id;
                    }
                    if (VesselSwitch && rejectReason.Name.ToLower().Contains("vessel"))
                    {
                        rejectInput.rejectReason = rejectReason.Id;
                    }
                    if (OtherSwitch && rejectReason.Name.ToLower().Contains("other"))
                    {
                        rejectInput.rejectReason = rejectReason.Id;
                    }
                }
                // When no name matched the selected switch, the first reason's id is used as a
                // default. The list is known to be non-empty at this point.
                if (string.IsNullOrEmpty(rejectInput.rejectReason)) rejectInput.rejectReason = rejectReasons.FirstOrDefault().Id;
                // OtherText is sent as the note even when a switch other than Other is chosen.
                rejectInput.note = OtherText;

            }
            else
            {
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Error, SeafarerResources.PencilledAssignmentErrorMsg, SeafarerResources.ButtonOk);
                IsPopUpDisplayed = false;
                return null;
            }
            // On an empty or null reason list the alert is shown and null is returned, so the
            // caller does not submit the reject.
            return rejectInput;
        }

        /// <summary>
        /// Reset Other Switch
        /// </summary>
        private void ResetOtherSwitch(SelectedSwitchEnum selectedSwitch)
        {
            // Each case clears the four switches other than the selected one. Setting them to
            // false does not call back into this method, because the setters call it only for
            // true.
            switch (selectedSwitch)
            {
                case SelectedSwitchEnum.availability:
                    { OtherSwitch = RankSwitch = VesselSwitch = ContractDurationSwitch = false; }
                    break;

                case SelectedSwitchEnum.contractDuration:
                    { OtherSwitch = RankSwitch = VesselSwitch = AvailabilitySwitch = false; }
                    break;

                case SelectedSwitchEnum.vessel:
                    { OtherSwitch = RankSwitch = ContractDurationSwitch = AvailabilitySwitch = false; }
                    break;

                case SelectedSwitchEnum.rank:
                    { OtherSwitch = VesselSwitch = ContractDurationSwitch = AvailabilitySwitch = false; }
                    break;

                case SelectedSwitchEnum.others:
                    { RankSwitch = VesselSwitch = ContractDurationSwitch = AvailabilitySwitch = false; }
                    break;
            }
        }
        #endregion
    }
}
