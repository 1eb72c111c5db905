/*
 * Code-behind for a compiled XAML page built on BaseViewMasterDetail.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileChecklistPage : BaseViewMasterDetail
    {
        public ProfileChecklistPage()
        {
            // Loads the compiled XAML layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
