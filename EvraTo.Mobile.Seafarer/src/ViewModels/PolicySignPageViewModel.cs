/*
 * Shows a policy-signing page. On navigation it takes the page title and an Id from the navigation
 * parameters, then reads an access code and a due date from the first additional-data entry, whose
 * Data holds a JSON list of name/value parameters. The copy command puts the access code on the
 * clipboard through a platform service from DependencyService. The sign-link command opens a
 * browser at the policy-sign site, passing the Id Base64-encoded as the UserEntity query value.
 * Both commands do nothing while their value is blank.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Text;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Newtonsoft.Json;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class PolicySignPageViewModel : SeafarerBaseViewModel
    {
        /// <summary>
        /// Resolved once per instance; the null-conditional call below skips copying when no
        /// implementation is registered.
        /// </summary>
        private readonly IClipboardService ClipboardService = DependencyService.Get<IClipboardService>();

        private string _id;
        private string _accessCode;
        private bool _showCopiedToClipboard;
        private string _dueDate;

        public string Id { get => _id; set => SetProperty(ref _id, value); }

        public string PolicyAccessCode { get => _accessCode; set => SetProperty(ref _accessCode, value); }
        public string DueDate { get => _dueDate; set => SetProperty(ref _dueDate, value); }
        public bool ShowCopiedToClipboard { get => _showCopiedToClipboard; set => SetProperty(ref _showCopiedToClipboard, value); }

        private DelegateCommand _policySignLinkCommand;
        public DelegateCommand PolicySignLinkCommand =>
            _policySignLinkCommand ?? (_policySignLinkCommand = new DelegateCommand(async () => await OpenPolicySignLink(), () => !Busy).ObservesProperty(() => Busy));

        private DelegateCommand _copyPolicyAccessKeyCommand;
        public DelegateCommand CopyPolicyAccessKeyCommand =>
                    _copyPolicyAccessKeyCommand ?? (_copyPolicyAccessKeyCommand = new DelegateCommand(PasteToClipBoard));
        public PolicySignPageViewModel(IExceptionService exService,
           ISecurityService securityService,
           INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            List<string> keys = new List<string>() { "PolicyInstructionsHeader", "StepOnePolicyPopupInstrustion", "StepTwoPolicyPopupInstrustion", "StepThreePolicyPopupInstrustion" };
            SetSelectedLanguageByKey(keys);
            try
            {
                if (parameters.ContainsKey("Description"))
                {
                    PageTitle = parameters.GetValue<string>("Description");
                }
                if (parameters.ContainsKey("Id"))
                {
                    Id = parameters.GetValue<string>("Id");
                }
                var data = new List<AdditionalMessageData>();
                if (parameters.ContainsKey("AdditionalData"))
                {
                    data = parameters.GetValue<List<AdditionalMessageData>>("AdditionalData");
                }
                // Only the first entry is read. With no AdditionalData the list stays empty,
                // FirstOrDefault gives null, and the next line throws into the empty catch,
                // leaving the code and date unset.
                AdditionalMessageData Data = data.FirstOrDefault();
                var policyData = JsonConvert.DeserializeObject<List<Paramater>>(Data.Data.ToString());
                // A parameter matches when its lowercased name is a substring of "access code":
                // "Access Code" matches, as would "code". The first match's Value is used, or null
                // if nothing matches.
                PolicyAccessCode = policyData?.Where(x => "access code".Contains(x.Name.ToLower()))?.FirstOrDefault()?.Value;
                DueDate = policyData?.Where(x => "due date".Contains(x.Name.ToLower()))?.FirstOrDefault()?.Value;
            }
            catch (Exception)
            {

            }
            finally { Busy = false; }
        }

        private void PasteToClipBoard()
        {
            // Blank codes are ignored, so the copied flag is raised only when there was something
            // to copy.
            if (!string.IsNullOrWhiteSpace(PolicyAccessCode))
            {
                ClipboardService?.CopyToClipboard(PolicyAccessCode);
                ShowCopiedToClipboard = true;
            }
        }

        private async Task OpenPolicySignLink()
        {
            if (!string.IsNullOrWhiteSpace(Id))
            {
                // The Id is UTF-8 encoded and then Base64 encoded, so Id "12" becomes "MTI=" and
                // the URL ends with "Login/Index/Crew?UserEntity=MTI=".
                Uri Url = new UriBuilder(ApiUriConstants.PolicySignURL + $"Login/Index/Crew?UserEntity=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Id)).ToString()).Uri;
                await Browser.OpenAsync(Url, BrowserLaunchMode.SystemPreferred);
            }
        }
    }
}
