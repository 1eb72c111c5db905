/*
 * Loads the page's XAML layout and, when the web view raises Navigated, clears the bound view
 * model's busy flag.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebContentPage : BaseViewMasterDetail
    {
        public WebContentPage()
        {
            InitializeComponent();
        }
        private void UrlView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var viewModel = (WebContentPageViewModel)BindingContext;
            // Navigated is also raised for failed or cancelled loads, so the flag is cleared
            // whatever the result.
            viewModel.Busy = false;
        }
    }
}
