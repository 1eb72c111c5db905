/*
 * Code-behind for a master-detail page whose constructor builds the layout declared in its
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipPage : BaseViewMasterDetail
    {
        public PayslipPage()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}
