/*
 * Holds the address for a page that shows web content. On arrival it loads the localized Back and
 * Forward labels and takes the address from the "Url" navigation parameter when one is given.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public class OpenWebUrlPageViewModel : SeafarerBaseViewModel
    {
        private string _url;

        public OpenWebUrlPageViewModel(IExceptionService exService, ISecurityService securityService, INavigationService navigationService, IEventAggregator eventAggregator) : base(exService, securityService, navigationService, eventAggregator)
        {
        }
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Labels for the page's back and forward navigation buttons.
            var keys = new List<string> { "Back", "Forward" };
            SetSelectedLanguageByKey(keys);

            // With null or empty parameters, Url keeps its previous value.
            if (parameters != null && parameters.Any())
            {
                if (parameters.ContainsKey("Url"))
                {
                    // Setting Url raises a change notification, so a bound web view gets the new
                    // address.
                    Url = parameters.GetValue<string>("Url");
                }
            }
        }
    }
}
