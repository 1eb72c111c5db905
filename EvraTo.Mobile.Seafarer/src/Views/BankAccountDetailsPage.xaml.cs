/*
 * Code-behind for a compiled XAML page deriving from BaseViewMasterDetail; its constructor only
 * loads the markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using renderer = Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountDetailsPage : BaseViewMasterDetail
    {
        public BankAccountDetailsPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // call.
            InitializeComponent();
        }
    }
}
