/*
 * Lists the safety incidents reported by the current crew member and sends taps either to the
 * details page or to the new-report page. Arriving at the page loads the list with cached data
 * allowed. Pull-to-refresh asks for fresh data and shows progress through IsRefreshing. Both paths
 * go through GetAllIncident, which checks connectivity, fetches through the security service,
 * converts incident dates to local time, and sets SafetyIncidentList and IsSafetyIncidentReported.
 * Both tap commands are disabled while Busy is true.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SafetyReportListPageViewModel : SeafarerBaseViewModel
    {
        private readonly ISecurityService _securityService;
        private List<SafetyIncident> _safetyIncidentList;
        private bool _isSafetyIncidentReported;
        private readonly IPageDialogService _dialogService;


        public List<SafetyIncident> SafetyIncidentList
        {
            get { return _safetyIncidentList; }
            set { SetProperty(ref _safetyIncidentList, value); }
        }

        /// <summary>
        /// True when the last load returned an empty list. False when it returned items or no
        /// result at all.
        /// </summary>
        public bool IsSafetyIncidentReported
        {
            get { return _isSafetyIncidentReported; }
            set { SetProperty(ref _isSafetyIncidentReported, value); }
        }


        // Commands
        private DelegateCommand<SafetyIncident> _safetyIncidentItemTappedCommand;
        /// <summary>
        /// Built once, on first access. ObservesProperty re-evaluates CanExecute whenever Busy
        /// changes, so taps do nothing while a load is running.
        /// </summary>
        public DelegateCommand<SafetyIncident> SafetyIncidentItemTappedCommand => _safetyIncidentItemTappedCommand ?? (_safetyIncidentItemTappedCommand =
            new DelegateCommand<SafetyIncident>(async (obj) => await NavigateToSafetyIncidentDetailsPage(obj), (obj) => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _addSafetyIncidentItemTappedCommand;
        public DelegateCommand AddSafetyIncidentItemTappedCommand => _addSafetyIncidentItemTappedCommand ?? (_addSafetyIncidentItemTappedCommand =
            new DelegateCommand(async () => await NavigateToAddSafetyIncidentDetailsPage(), () => !Busy).ObservesProperty(() => Busy));

        private async Task NavigateToSafetyIncidentDetailsPage(SafetyIncident incident)
        {
            // A null tap argument does nothing, rather than opening the details page with no
            // incident.
            if (incident != null)
            {
                NavigationParameters param = new NavigationParameters { { "Incident", incident } };
                await Navigation.NavigateAsync(nameof(Views.SafetyIncidentDetailsPage), param);
            }
        }

        private async Task NavigateToAddSafetyIncidentDetailsPage()
        {
            await Navigation.NavigateAsync(nameof(Views.ReportSafetyConcernPage));
        }

        public SafetyReportListPageViewModel(IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _securityService = securityService;
            _dialogService = pageDialogService;
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            List<string> keys = new List<string>
            {
                "SubmitSafetyObservation",
                "ReportedSafetyObservation"
            };
            SetSelectedLanguageByKey(keys);

            // Passing true lets the service answer from cached incidents the first time the page
            // is shown.
            await GetAllIncident(true);
        }

        protected override async Task<bool> Refresh()
        {
            IsRefreshing = true;
            // isCached false asks for a fresh fetch. leavebusyalone is forwarded as
            // leaveBusyFlagAlone, so IsRefreshing rather than Busy marks this work.
            var result = await GetAllIncident(false, true);
            IsRefreshing = false;
            return result;
        }

        /// <summary>
        /// Get all safety incident reported by the current crew member
        /// </summary>
        /// <returns>Boolean value indicating it is successful or not</returns>
        private async Task<bool> GetAllIncident(bool isCached, bool leavebusyalone = false)
        {
            try
            {
                if (!BaseViewModel.IsDataConnectionEnabled())
                {
                    // IsPopUpDisplayed is true only while the alert is open. Returning false lets
                    // Refresh report that nothing was loaded.
                    IsPopUpDisplayed = true;
                    await _dialogService.DisplayAlertAsync(SeafarerResources.Error, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "Information");
                    IsPopUpDisplayed = false;
                    return false;
                }

                // This starts as an empty Result and is replaced only when InvokeAsync runs the
                // callback. The null branch therefore covers a callback that handed back null.
                Result<List<SafetyIncident>> result = new Result<List<SafetyIncident>>();
                await InvokeAsync(() => _securityService.GetAllSafetyIncident(isCached, GetCurrentCancellationToken()), data => result = data, leaveBusyFlagAlone: leavebusyalone);

                if (result != null)
                {
                    // An empty Results list gives true: zero incidents gives true, three gives
                    // false.
                    IsSafetyIncidentReported = !result.Results.Any();

                    // DateTime.ToLocalTime treats a Utc or Unspecified kind as UTC and leaves a
                    // Local one unchanged, so each date is shown in the device's time zone.
                    result.Results.ForEach(x => x.IncidentDate = x.IncidentDate.ToLocalTime()); // To view select local time format
                    SafetyIncidentList = result.Results;
                }
                else
                {
                    IsSafetyIncidentReported = false;
                }
            }
            catch (Exception)
            {
            }
            // Reached once the connectivity check has passed, whether the fetch succeeded,
            // returned null or threw.
            return true;
        }
    }
}
