/*
 * Shows port agent contact details for the current assignment, with taps that dial the company
 * telephone or start an email to the agent. On navigation it seeds the details from any passed
 * NextAssignment and fetches the current assignment from the crew service, twice when a
 * notification with an Id started the navigation. It then loads briefing details for the
 * assignment's SetId. Each fetch checks data connectivity first and shows an alert instead when
 * offline. Errors are reported through the base exception service, and Busy gates both tap
 * commands.
 */
using Plugin.Connectivity;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PortAgentDetailsPageViewModel : SeafarerBaseViewModel
    {
        #region Fields

        private readonly IPageDialogService _dialogService;
        private readonly ICrewService _crewService;
        private Assignment _portDetails;
        private DelegateCommand _phoneTapCommand;
        private DelegateCommand _emailTapCommand;
        /// <summary>
        /// Taken from navigation parameters; stays false when the key is absent.
        /// </summary>
        private bool IsFromNotificationMessage;
        private List<BriefDetail> _briefDetailForService;
        #endregion

        #region Constructor
        public PortAgentDetailsPageViewModel(
            IPageDialogService dialogService,
            ICrewService crewService,
            EvraTo.Mobile.Seafarer.Services.IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService, IEventAggregator eventAggregator, ITaskService taskService, IPageDialogService pageDialogService) : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _dialogService = dialogService;
        }
        #endregion

        #region Properties

        public Assignment PortDetails
        {
            get { return _portDetails; }
            set
            {
                SetProperty(ref _portDetails, value);
            }
        }

        public List<BriefDetail> BriefDetailForService
        {
            get { return _briefDetailForService; }
            set { SetProperty(ref _briefDetailForService, value); }
        }

        public DelegateCommand EmailTapCommand =>
           _emailTapCommand ?? (_emailTapCommand = new DelegateCommand(async () => EmailTap(), () => !Busy).ObservesProperty(() => Busy));

        public DelegateCommand PhoneTapCommand =>
            _phoneTapCommand ?? (_phoneTapCommand = new DelegateCommand(async () => PhoneTap(), () => !Busy).ObservesProperty(() => Busy));

        #endregion

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // Raised before loading so both commands start disabled; the finally clears it on
            // every outcome.
            Busy = true;
            base.OnNavigatedTo(parameters);
            try
            {
                var keys = new List<string>
                {
                    "PortAgentDetails",
                    "AgentName",
                    "AgentEmail",
                    "CompanyTelephone",
                    "AwaitingAssignment"
                };
                SetSelectedLanguageByKey(keys);
                if (parameters.ContainsKey("IsFromNotificationMessage"))
                {
                    IsFromNotificationMessage = parameters.GetValue<bool>("IsFromNotificationMessage");
                }
                if (parameters.ContainsKey("NextAssignment"))
                {
                    // This only seeds PortDetails: a successful fetch below replaces it with the
                    // service's current assignment.
                    PortDetails = (Assignment)parameters["NextAssignment"];
                }
                if (parameters.ContainsKey(NavigationParams.NotificationMessage) && parameters.ContainsKey("Id"))
                {
                    // A notification entry point triggers this extra fetch before the
                    // unconditional one.
                    await GetPortDetails(parameters.GetValue<string>("Id"));
                }

                // If PortDetails is still null here, briefing data is not loaded.
                await GetPortDetails(PortDetails?.SetId);
                // GetBriefingData Base64-encodes this SetId before sending it to the crew service.
                if (PortDetails != null)
                    await GetBriefingData(PortDetails.SetId);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
            finally { Busy = false; }
        }

        /// <summary>
        /// Stores the briefing details for a set in BriefDetailForService. The setId is UTF-8 then
        /// Base64 encoded, so "7" becomes "Nw==". When offline it shows an alert and returns
        /// without calling. Any exception reaching this method is swallowed, so briefing failures
        /// show nothing.
        /// </summary>
        private async Task GetBriefingData(string setId)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return;
                }
                await InvokeAsync((() => _crewService.GetBriefingDetailsForService(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(setId)), GetCurrentCancellationToken())),
                                (result) => BriefDetailForService = result);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Loads the current assignment into PortDetails. Returns false when offline or when an
        /// exception reaches the catch, and true otherwise. It then sets IsNoPageInfoAvailable:
        /// true when there is no assignment, or when telephone, agent name and email are all empty.
        /// A result with only AgentEmail set gives false.
        /// </summary>
        private async Task<bool> GetPortDetails(string setId)
        {
            try
            {
                if (!IsDataConnectionEnabled())
                {
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                    IsPopUpDisplayed = false;
                    return false;
                }
                Busy = true;
                // The error callback rethrows the exception it receives.
                await InvokeAsync(() => _crewService.GetCurrentAssignment(GetCurrentCancellationToken()),
                               (result) => PortDetails = result,
                               (exception) => { throw exception; });

                if (PortDetails == null || (PortDetails != null && string.IsNullOrEmpty(PortDetails.CompanyTelephone) && string.IsNullOrEmpty(PortDetails.AgentName) && string.IsNullOrEmpty(PortDetails.AgentEmail)))
                    IsNoPageInfoAvailable = true;
                else IsNoPageInfoAvailable = false;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                return false;
            }
            finally { Busy = false; }
            return true;
        }

        #region Functions
        private void PhoneTap()
        {
            try
            {
                // Taps are ignored once the session has ended.
                if (App.IsSessionOut) return;

                // The trimmed number goes into a tel: URI, so "12345 " gives "tel:12345". A null
                // PortDetails or telephone throws here and is reported by the catch. The launch
                // task is discarded, so the method does not wait for the dialer.
                _ = Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(string.Format("tel:{0}", PortDetails.CompanyTelephone.Trim())));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        private void EmailTap()
        {
            try
            {
                if (App.IsSessionOut) return;

                // Builds "mailto:" + AgentEmail + "?subject=&body=" with an empty subject and
                // body. As in PhoneTap, the launch is not awaited.
                _ = Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(string.Format("mailto:{0}?subject={1}&body={2}", PortDetails.AgentEmail, string.Empty, string.Empty)));
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
            }
        }

        #endregion

    }
}
