/*
 * Shows an external service page in a web view. At construction it loads the localized VCareTitle
 * text, reads the global settings and exposes their SeafarerMobile_VmsUrl as VCareURL for binding.
 * The lookup runs in an async void method started from the constructor, so the URL arrives after
 * construction and reaches the view through property change notification.
 */
using System;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class VCarePageViewModel : SeafarerBaseViewModel
    {
        private WebViewSource _vCareURL;
        
        public WebViewSource VCareURL
        {
            get => _vCareURL;
            set => SetProperty(ref _vCareURL, value);
        }
        public VCarePageViewModel(IExceptionService exService, 
                                  ISecurityService securityService, 
                                  INavigationService navigationService, 
                                  IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
            GetVCareURL();
        }

        private async void GetVCareURL()
        {
            List<string> keys = new List<string> { "VCareTitle" };
            SetSelectedLanguageByKey(keys);

            GlobalSetting globalSetting = await GetGlobalSetting();
            if (globalSetting != null && !string.IsNullOrWhiteSpace(globalSetting.SeafarerMobile_VmsUrl))
            {
                
                string VCrewConnectUrl = globalSetting?.SeafarerMobile_VmsUrl;
                // UriBuilder parses the setting into a Uri, which converts implicitly to a
                // WebViewSource. If the setting is missing or blank, VCareURL stays null.
                VCareURL = new UriBuilder(VCrewConnectUrl).Uri;

            }
        }
    }
}
