/*
 * XAML-compiled page deriving from BaseViewMasterDetail whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyReportListPage : BaseViewMasterDetail
    {
        public SafetyReportListPage()
        {
            // Builds the controls declared in this page's XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
