/*
 * Code-behind for a XAML-compiled page based on BaseViewMasterDetail that only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : BaseViewMasterDetail
    {
        public ContactUsPage()
        {
            // Builds the controls declared in XAML, which are not set before this call.
            InitializeComponent();
        }
    }
}
