/*
 * Lists the crew member's bank accounts and leads either to the detail page for a tapped account
 * or to the add/edit page for a new one. On each arrival it loads labels, clears IsBankAvailable
 * and fetches the list from the crew service. BankDetailsList is replaced only when that list has
 * items. Adding an account passes the highest existing DeductionPriority as "prioritydeduction"
 * when that value is above zero.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services.Services;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Resources;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class BankAccountListPageViewModel : SeafarerBaseViewModel
    {
        readonly IPageDialogService _pageDialogService;

        private readonly ICrewService _crewService;
        private List<BankDetails> _bankDetailsIst;
        /// <summary>
        /// Assigned only when the fetch returns at least one account. An empty or null result
        /// leaves the previous list in place.
        /// </summary>
        public List<BankDetails> BankDetailsList
        {
            get { return _bankDetailsIst; }
            set { SetProperty(ref _bankDetailsIst, value); }
        }

        private bool _isBankAvailable;
        /// <summary>
        /// Set true when the fetch yields no accounts and false when it yields some. It is reset to
        /// false on every arrival before the fetch.
        /// </summary>
        public bool IsBankAvailable
        {
            get { return _isBankAvailable; }
            set { SetProperty(ref _isBankAvailable, value); }
        }

        private DelegateCommand<BankDetails> _bankAccountItemTappedCommand;
        /// <summary>
        /// Passes the tapped account to the detail page; disabled while Busy.
        /// </summary>
        public DelegateCommand<BankDetails> BankAccountItemTappedCommand => _bankAccountItemTappedCommand ?? (_bankAccountItemTappedCommand = new DelegateCommand<BankDetails>(async (BankDetails obj) => await NavigateToAppraisalDetailsPage(obj), (BankDetails obj) => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _NavigateToAddBankDetailPageCommand;

        public DelegateCommand NavigateToAddBankDetailPageCommand => _NavigateToAddBankDetailPageCommand ??
            (_NavigateToAddBankDetailPageCommand = new DelegateCommand(async () => await NavigateToAddEditBankDetailsPageAsync(), () => !Busy).ObservesProperty(() => Busy));

        /// <summary>
        /// Busy is true during navigation, so both commands are disabled until the finally block
        /// clears it.
        /// </summary>
        async Task NavigateToAddEditBankDetailsPageAsync()
        {

            try
            {
                Busy = true;
                int? priority = null;
                // Picks the highest DeductionPriority. For accounts with priorities 1, 3 and 2,
                // the value 3 is passed. If the highest is zero or missing, no parameter is added.
                if (BankDetailsList?.Count > 0)
                    priority = BankDetailsList.OrderByDescending(x => x.DeductionPriority).FirstOrDefault()?.DeductionPriority;
                NavigationParameters param = new NavigationParameters();
                if (priority!=null && priority>0)
                {
                    param.Add("prioritydeduction", priority);
                }
                await Navigation.NavigateAsync("AddEditBankDetailsPage", param);
            }
            catch (Exception ex)
            {
                IsPopUpDisplayed = true;
                Exception.Error(GetType().Name, ex);
                IsPopUpDisplayed = false;
                Busy = false;
            }
            finally
            {
                Busy = false;
            }
        }

        public BankAccountListPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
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

            List<string> keys = new List<string>()
                {
                    "BankAccounts", "NoBankAccountAvailableMessage", "Salary", "FixedAllotment"
                };

            SetSelectedLanguageByKey(keys);
            IsBankAvailable = false;
            // The list is fetched again on every arrival, including a return from the add or
            // detail pages.
            await GetBankDetailsList();
        }

        /// <summary>
        /// Public, so it can be called again to reload. The connection alert does not stop the
        /// fetch that follows it.
        /// </summary>
        public async Task GetBankDetailsList()
        {
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            List<BankDetails> bankDetails = null;
            await InvokeAsync<List<BankDetails>>(() => _crewService.GetBankDetailsList(GetCurrentCancellationToken(), false),
                result => { bankDetails = result; });
            if (bankDetails != null && bankDetails.Count > 0)
            {
                BankDetailsList = bankDetails;
                IsBankAvailable = false;
            }
            else
            {
                IsBankAvailable = true;
            }
        }

        /// <summary>
        /// A null item is ignored. The account is passed under the "BankAccount" key, which
        /// BankAccountDetailsPageViewModel reads.
        /// </summary>
        private async Task NavigateToAppraisalDetailsPage(BankDetails obj)
        {
            if (obj != null)
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("BankAccount", obj);
                await Navigation.NavigateAsync("BankAccountDetailsPage", param);
            }
        }
    }
}
