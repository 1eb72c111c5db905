/*
 * Lets the user open a policy page: the string code sent to the command chooses the navigation
 * parameters for WebContentPage. Codes "1" to "3" add a fixed address and title. Code "4" first
 * loads terms-and-conditions content from the content service and passes that object instead of an
 * address. Any other code still navigates, with empty parameters.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class SeafarerAppPolicyPageViewModel : SeafarerBaseViewModel
    {
        private readonly IContentService _contentService;
        private readonly ISettingService _settingService;
        private IPageDialogService _dialogService;
        private TermsAndConditionsCMS _termsAndConditionsCMS;
        public TermsAndConditionsCMS TermsAndConditionsCMS
        {
            get { return _termsAndConditionsCMS; }
            set { SetProperty(ref _termsAndConditionsCMS, value); }
        }

        private DelegateCommand<string> _navigateToPolicyCommand;
        /// <summary>
        /// The command is created on first read and then cached; ObservesProperty raises
        /// CanExecuteChanged again whenever Busy changes.
        /// </summary>
        public DelegateCommand<string> NavigateToPolicyCommand => _navigateToPolicyCommand ??
            (_navigateToPolicyCommand = new DelegateCommand<string>(
            async (string url) => await NavigateToShowPolicyWithUrl(url)).ObservesProperty(() => Busy));

        public SeafarerAppPolicyPageViewModel(IExceptionService exService,
            ISecurityService securityService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IContentService contentService, IPageDialogService pageDialogService, ISettingService settingService) :
            base(exService, securityService, navigationService, eventAggregator)
        {
            _contentService = contentService;
            _dialogService = pageDialogService;
            _settingService = settingService;
        }

        /// <summary>
        /// Codes are matched by exact, case-sensitive equality, so null, " 1" or "5" reach the
        /// final navigation with no parameters added.
        /// </summary>
        private async Task NavigateToShowPolicyWithUrl(string url)
        {
            NavigationParameters parameters = new NavigationParameters();
            if ("1".Equals(url))
            {
                parameters.Add("URL", @"https://drive.google.com/viewerng/viewer?url=https://files.example/Connect/Privacy-Notice.pdf");
                parameters.Add("pagetitle", "V.Crew Privacy Policy");
            }
            else if ("2".Equals(url))
            {
                parameters.Add("URL", @"https://legal.example/legal/data-protection-overview/");
                parameters.Add("pagetitle", "Data protection Policy");
            }
            else if ("3".Equals(url))
            {
                parameters.Add("URL", @"https://legal.example/legal/terms-of-seafarers-mobile-application/");
                parameters.Add("pagetitle", "Seafarer App Policy");
            }
			else if ("4".Equals(url))
			{
                // This must finish before the next line reads TermsAndConditionsCMS; when offline,
                // the property keeps its earlier value, which may be null.
                await GetVLoyaltyTermsAndConditionsContent();
                parameters.Add("CMS", TermsAndConditionsCMS); 
                // The title is built from the inherited VLoyaltyDisplayName with " Policy"
                // appended.
                parameters.Add("pagetitle", VLoyaltyDisplayName + " Policy");
            }
            await Navigation.NavigateAsync("WebContentPage", parameters);
        }

        private async Task GetVLoyaltyTermsAndConditionsContent()
        {
            // When there is no data connection, only an alert is shown and no content is
            // requested.
            if (!IsDataConnectionEnabled())
            {
                // The flag is set for the whole time the alert is open and cleared once it is
                // dismissed.
                IsPopUpDisplayed = true;
                await _dialogService.DisplayAlertAsync(SeafarerResources.Information, "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device", "OK");
                IsPopUpDisplayed = false;
            }
            else
            {
                ClientCompany clientcompany = await _settingService.GetClientCompany();
                // If no client company is returned, the id is null and is still passed to the
                // content request.
                string CompanyId = clientcompany?.Id;
                // The request runs through the inherited InvokeAsync, and its success callback
                // stores the result in the bound property, which raises change notification.
                await InvokeAsync(() => _contentService.GetTermsAndConditionsCMS("voyage", CompanyId, GetCurrentCancellationToken()), (result) => TermsAndConditionsCMS = result, null, true, false);
            }
        }
    }
}
