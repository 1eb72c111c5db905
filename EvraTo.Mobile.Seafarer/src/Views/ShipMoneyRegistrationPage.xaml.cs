/*
 * Code-behind for a XAML page compiled at build time, whose constructor only builds the
 * markup-defined controls on a BaseViewMasterDetail base.
 */
#pragma warning disable IDE1006 // Naming Styles
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ShipMoneyRegistrationPage : BaseViewMasterDetail
    {       
        public ShipMoneyRegistrationPage()
        {
            // Creates the controls declared in the paired XAML, so named elements stay null until
            // this call has run.
            InitializeComponent();
        }
    }
}
