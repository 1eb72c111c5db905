/*
 * Builds the compiled XAML layout when the page is created, and turns the view model's busy state
 * off once the web view reports that a navigation has finished.
 */
using Behaviors;
using EvraTo.Mobile.Seafarer.Behaviors;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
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
            // The cast throws if the binding context is some other type; a null context fails on
            // the next line instead.
            var viewModel = (WebContentPageViewModel)BindingContext;
            viewModel.Busy = false;
        }
    }
}
