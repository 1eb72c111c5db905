/*
 * Code-behind for a XAML page derived from BaseViewMasterDetail, whose only logic loads the
 * compiled markup.
 */
using EvraTo.Mobile.Seafarer.Views;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportSafetyQuestionPage : BaseViewMasterDetail
    {
        public ReportSafetyQuestionPage()
        {
            // Builds the controls declared in XAML.
            InitializeComponent();
        }
    }
}
