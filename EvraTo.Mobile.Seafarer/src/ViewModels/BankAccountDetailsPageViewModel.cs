/*
 * Shows one bank account received from the list page, with its currency codes replaced by readable
 * currency names from the crew service. OnNavigatedTo loads the localized labels and takes the
 * BankDetails from the "BankAccount" parameter. It then warns if there is no data connection,
 * fetches the currency list, and rewrites AccountCurrency and Currency in place. Last, it decides
 * whether the bank code block is shown.
 */
using System;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services.Services;
using System.Linq;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Resources;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class BankAccountDetailsPageViewModel : SeafarerBaseViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly ICrewService _crewService;
        private BankDetails _bankDetails;
        public BankDetails BankDetails
        {
            get { return _bankDetails; }
            set { SetProperty(ref _bankDetails, value); }
        }

        private bool _isCodeAvailable;
        /// <summary>
        /// Also false when no account was passed in at all.
        /// </summary>
        public bool IsCodeAvailable
        {
            get { return _isCodeAvailable; }
            set { SetProperty(ref _isCodeAvailable, value); }
        }

        public BankAccountDetailsPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService,
                                               IEventAggregator eventAggregator,
                                               IPageDialogService dialogService,
                                               ICrewService crewService) :
         base(exService, securityService, navigationService, eventAggregator)
        {
            _pageDialogService = dialogService;
            _crewService = crewService;
        }

        /// <summary>
        /// A missing BankAccount parameter leaves BankDetails null. Every later step guards against
        /// null, so the page shows empty fields and IsCodeAvailable ends false.
        /// </summary>
        public async override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            List<string> keys = new List<string>()
                {
                    "AccountDetails", "Beneficiary", "AccountNumber", "AccountCurrency",
                    "Code", "AllotmentDetails", "Type", "Fixed", "DeductionPriority", "Currency",
                    "BankDetails", "Country", "BankName", "BankBranch", "BankAddress", "CityTitle", "PostalOrZipCode"
                };

            SetSelectedLanguageByKey(keys);

            if (parameters.ContainsKey("BankAccount"))
            {
                BankDetails = parameters.GetValue<BankDetails>("BankAccount");
            }

            // The alert only informs the user; the method goes on to request the currencies.
            if (!IsDataConnectionEnabled())
            {
                IsPopUpDisplayed = true;
                await _pageDialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }

            // Because the list starts empty, the lookups below find nothing when no result is
            // assigned, and both codes stay as they were.
            List<Currency> currencies = new List<Currency>();
            await InvokeAsync<List<Currency>>(() => _crewService.GetCurrency(GetCurrentCancellationToken()), result => { currencies = result; });

            if (BankDetails?.AccountCurrency != null)
            {
                // The code is replaced by the matching CurrencyText. An unknown code, or a failed
                // lookup that leaves the list empty, leaves the field as it was. Because this
                // changes the object passed in, the caller's BankDetails changes too.
                BankDetails.AccountCurrency = currencies.Where(x => x.Code == BankDetails.AccountCurrency).FirstOrDefault()?.CurrencyText ?? BankDetails.AccountCurrency;
            }

            if (BankDetails?.Currency != null)
            {
                // Same rule as above. A Currency of "USD" becomes the CurrencyText of the entry
                // whose Code is "USD"; with no matching entry, "USD" stays.
                BankDetails.Currency = currencies.Where(x => x.Code == BankDetails.Currency).FirstOrDefault()?.CurrencyText ?? BankDetails.Currency;
            }

            // The bank code section is shown when at least one of the two code values is present.
            // The currencies are changed in place, so the bound labels are told to read them again.
            RaisePropertyChanged(nameof(BankDetails));
            if (BankDetails == null || (BankDetails?.BankCodeType1Value == null && BankDetails?.BankCodeType2Value == null))
            {
                IsCodeAvailable = false;
            }
            else
            {
                IsCodeAvailable = true;
            }
        }
    }
}
