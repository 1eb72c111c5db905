/*
 * Code-behind for a page whose layout lives in compiled XAML; it builds that layout and hosts a
 * handler for a web view's navigated event.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.ViewModels;
using System.Net.Http;
using FFImageLoading.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobFormPage : BaseViewMasterDetail
    {
        public JobFormPage()
        {
            // Creates the XAML-declared elements, so named controls can only be used after this
            // call.
            InitializeComponent();
        }

        private void jotFormView_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
    }
}
