/*
 * Code-behind for a page built on BaseViewMasterDetail; its layout comes from the paired XAML,
 * compiled at build time.
 */
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PortAgentDetailsPage : BaseViewMasterDetail
    {
        public PortAgentDetailsPage()
        {
            // Builds the XAML-defined elements, so code using them must run after this call.
            InitializeComponent();
        }
    }
}
