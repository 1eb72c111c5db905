/*
 * Loads the crew member's appraisals through the crew service and shows them, or shows an empty
 * message when none come back. OnNavigatedTo fetches the localised labels and then loads with the
 * cached flag set. Pull to refresh calls the same loader with the flag cleared. Tapping an item
 * pushes AppraisalDetailsPage with the appraisal as a navigation parameter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Lists the crew member's appraisals and opens the one tapped on AppraisalDetailsPage.
    /// </summary>
    public class AppraisalPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;

        private List<Appraisal> _appraisals;
        public List<Appraisal> Appraisals
        {
            get { return _appraisals; }
            set { SetProperty(ref _appraisals, value); }
        }

        private bool _isAppraisalAvailable;
        /// <summary>
        /// True when there is no appraisal to list: the page shows its empty message then.
        /// </summary>
        public bool IsAppraisalAvailable
        {
            get { return _isAppraisalAvailable; }
            set { SetProperty(ref _isAppraisalAvailable, value); }
        }

        private DelegateCommand<Appraisal> _appraisalItemTappedCommand;
        /// <summary>
        /// A tap can run only while Busy is false. ObservesProperty re-checks this whenever Busy
        /// changes, so taps made during a load or navigation are ignored.
        /// </summary>
        public DelegateCommand<Appraisal> AppraisalItemTappedCommand => _appraisalItemTappedCommand ?? (_appraisalItemTappedCommand = new DelegateCommand<Appraisal>(async (Appraisal obj) => await NavigateToAppraisalDetailsPage(obj), (Appraisal obj) => !Busy).ObservesProperty(() => Busy));

        public AppraisalPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
                                      IEventAggregator eventAggregator,
                                      IPageDialogService dialogService,
                                      ICrewService crewService) :
            base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = dialogService;
            _crewService = crewService;
        }

        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // These keys are the page's labels, looked up in the selected language.
            List<string> keys = new List<string>()
                {
                    "Appraisals", "NoAppraisalAvailableMessage", "RankTitle", "Reason"
                };

            SetSelectedLanguageByKey(keys);
            // The flag is cleared before loading so the empty message does not show while the
            // request runs.
            IsAppraisalAvailable = false;
            await GetAppraisals(true);
        }

        /// <summary>
        /// Pull to refresh asks the server again instead of its cached list.
        /// </summary>
        protected override async Task<bool> Refresh()
        {
            IsRefreshing = true;
            await GetAppraisals(false);
            IsRefreshing = false;
            return true;
        }

        public async Task GetAppraisals(bool cached)
        {
            // The alert only informs the user; the load below is still attempted afterwards.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            List<Appraisal> appraisals = null;
            // The callback is the only place appraisals is set, so if it never runs the value
            // stays null and the page shows the empty message.
            await InvokeAsync<List<Appraisal>>(() => _crewService.GetAppraisal(cached, GetCurrentCancellationToken()),
                result => { appraisals = result; });
            // A null list and an empty list both show the empty message. In that case Appraisals
            // is not reassigned, so the list from an earlier load stays bound.
            if (appraisals != null && appraisals.Count > 0)
            {
                Appraisals = appraisals;
                IsAppraisalAvailable = false;
            }
            else
            {
                IsAppraisalAvailable = true;
            }
        }

        private async Task NavigateToAppraisalDetailsPage(Appraisal obj)
        {
            // A null tap is ignored. The selected appraisal is passed under the key "Appraisal".
            if (obj != null)
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("Appraisal", obj);
                await Navigation.NavigateAsync("AppraisalDetailsPage", param);
            }
        }
    }
}
