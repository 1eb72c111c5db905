/*
 * Code-behind for a XAML page derived from BaseViewMasterDetail; it only builds the layout
 * compiled from XAML.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppraisalPage : BaseViewMasterDetail
    {
        public AppraisalPage()
        {
            InitializeComponent();
        }
    }
}
