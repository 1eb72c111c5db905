/*
 * Loads a seafarer's sea service summary and history for display and lets the user open a vessel
 * details page for one history entry. On a new navigation, OnNavigatingTo fetches the summary,
 * then the history, through the crew service. Each call returns false if the device is offline or
 * the call throws. Each then derives display fields on the returned models: the top three vessel
 * types for the summary, and date ranges, durations and first/last flags for the history.
 * IsPageInformationAvailable is computed from both results once both calls have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class 
    SeaServiceHistoryPageViewModel : SeafarerBaseViewModel
    {
        private readonly Prism.Services.IPageDialogService _dialogService;

        #region private property
        private readonly ICrewService _crewService;
        private bool _isPageInformationAvailable;
        private List<SeaServiceHistory> _seaServiceHistory;
        private SeaServiceSummary _seaServiceSummary;
        //Commands
        private DelegateCommand<SeaServiceHistory> _vessetDetailsCommand;

        #endregion private property

        #region Ctor

        public SeaServiceHistoryPageViewModel(IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            Prism.Services.IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            ICrewService crewService,
            Interface.IAppSettings appSettings)
            : base(exService, securityService, navigationService, eventAggregator)
        {
            _crewService = crewService;
            _dialogService = pageDialogService;
        }

        #endregion Ctor

        #region Binding properties
     
        /// <summary>
        /// Set true by OnNavigatingTo when there is nothing to show: either both loads returned
        /// false, or the summary is null and the history list is null or empty.
        /// </summary>
        public bool IsPageInformationAvailable
        {
            get { return _isPageInformationAvailable; }
            set { SetProperty(ref _isPageInformationAvailable, value); }
        }

        public List<SeaServiceHistory> SeaServiceHistoryList
        {
            get { return _seaServiceHistory; }
            set { SetProperty(ref _seaServiceHistory, value); }
        }

        public SeaServiceSummary SeaServiceSummary
        {
            get { return _seaServiceSummary; }
            set { SetProperty(ref _seaServiceSummary, value); }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always see the same command
        /// instance.
        /// </summary>
        public DelegateCommand<SeaServiceHistory> VessetDetailsCommand => _vessetDetailsCommand ?? (_vessetDetailsCommand = new DelegateCommand<SeaServiceHistory>(VessetDetails));

        #endregion Binding properties

        #region Navigation
        /// <summary>
        /// async void because it overrides a Prism navigation callback; the localized keys are
        /// requested before any data is loaded.
        /// </summary>
        public async override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            var keys = new List<string> { "ServiceHistory", "SeaHistoryNoInfoMsg", "TimeInRank", "TotalExperience", "ViewDetails" };
            SetSelectedLanguageByKey(keys);
            // Data is fetched only for NavigationMode.New, so returning to this page from
            // VesselDetailsPage does not reload or reset the lists.
            if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.New)
            {
                #region API Calls
                Busy = true;
                // Summary and history are awaited one after the other, not in parallel, and Busy
                // stays true until both have finished.
                var summary = await GetSeaSummaryDetails();
                var history = await GetSeaHistoryServiceDetails();

                // Example: the summary call succeeds but yields null, and the history call yields
                // an empty list, so the flag becomes true; if either list or summary holds data
                // and at least one call returned true, it becomes false.
                if ((!history && !summary) || ((SeaServiceSummary == null) && ((SeaServiceHistoryList == null) || ((SeaServiceHistoryList != null) && !SeaServiceHistoryList.Any()))))
                {
                    IsPageInformationAvailable = true;
                }
                else { IsPageInformationAvailable = false; }
                Busy = false;
                #endregion API Calls
            }

        }

        #endregion Navigation

        #region Private methods

        /// <summary>
        /// Returns false when offline or when an exception is reported; it returns true even if the
        /// service produced a null or empty list, so the caller checks the list itself.
        /// </summary>
        private async Task<bool> GetSeaHistoryServiceDetails()
        {
            try
            {
                if (!IsConnectionEnabled)
                    return false;

                await InvokeAsync(() => _crewService.GetSeaServiceHistory(GetCurrentCancellationToken()),
                    result => SeaServiceHistoryList = result);

                if ((SeaServiceHistoryList != null) && (SeaServiceHistoryList.Count > 0))
                {
                    // The first and last entries are flagged for the list's edge styling; a
                    // single-entry list gets both flags on the same item.
                    SeaServiceHistoryList.FirstOrDefault().IsFirstItem = true;
                    SeaServiceHistoryList.LastOrDefault().IsLastItem = true;
                    foreach (SeaServiceHistory history in SeaServiceHistoryList)
                    {
                        // A missing date contributes an empty string, so StartDate 01 Jan 2020
                        // with no EndDate gives "01 Jan 2020 - ".
                        history.Duration = history.StartDate?.ToString("dd MMM yyyy") + " - " + history.EndDate?.ToString("dd MMM yyyy");
                        history.ShowAttachmentCount = history.AttachmentCount > 0;
                        // The TimeSpan is null if either date is missing, which yields 0 days.
                        int days = (history.EndDate - history.StartDate)?.Days ?? 0;
                        var summary = UnitConverter.DaysToTimeSummary(days);
                        history.DurationSummary = GetSummarydetail(summary);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// Example: {Month: 3, Day: 12} gives "3m 12d"; {Day: 5} gives "0m 5d" because a missing
        /// unit counts as 0; a null or empty dictionary gives an empty string.
        /// </summary>
        private string GetSummarydetail(Dictionary<Unit, int> summary)
        {
            return summary?.Count > 0
                ? $"{(summary.ContainsKey(Unit.Month) ? summary[Unit.Month] : 0)}" + "m" + " " + $"{(summary.ContainsKey(Unit.Day) ? summary[Unit.Day] : 0)}" + "d"
                : string.Empty;
        }

        private async Task<bool> GetSeaSummaryDetails()
        {
            try
            {
                if (!IsConnectionEnabled)
                    return false;

                await InvokeAsync(() => _crewService.GetSeaServiceSummary(GetCurrentCancellationToken()),
                    result => SeaServiceSummary = result);

                // VesselTypeOne to VesselTypeThree take the first three experience entries. With
                // two entries, VesselTypeThree is null. With no entries, or a null list, they are
                // left as the service returned them.
                if ((SeaServiceSummary != null) && (SeaServiceSummary.ExperienceHistory != null) && (SeaServiceSummary.ExperienceHistory.Count > 0))
                {
                    SeaServiceSummary.VesselTypeOne = SeaServiceSummary.ExperienceHistory.FirstOrDefault();
                    SeaServiceSummary.VesselTypeTwo = (SeaServiceSummary.ExperienceHistory.Count > 1) ? SeaServiceSummary.ExperienceHistory[1] : null;
                    SeaServiceSummary.VesselTypeThree = (SeaServiceSummary.ExperienceHistory.Count > 2) ? SeaServiceSummary.ExperienceHistory[2] : null;
                }

                return true;
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex, silent: false);
                IsPopUpDisplayed = false;
                return false;
            }
        }

        /// <summary>
        /// The tapped entry is passed under the "ServiceHistory" key, which the target page must
        /// read to show the vessel.
        /// </summary>
        private async void VessetDetails(SeaServiceHistory selectedVessel)
        {
            var navParam = new NavigationParameters();
            navParam.Add("ServiceHistory", selectedVessel);

            await Navigation.NavigateAsync("VesselDetailsPage", navParam);
        }
        #endregion Private methods
    }
}
