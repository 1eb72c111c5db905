/*
 * Code-behind for a build-time-compiled XAML page deriving from BaseViewMasterDetail.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PolicySignPage : BaseViewMasterDetail
    {
        public PolicySignPage()
        {
            // Builds the XAML-declared controls; they stay null until this runs.
            InitializeComponent();
        }
    }
}
