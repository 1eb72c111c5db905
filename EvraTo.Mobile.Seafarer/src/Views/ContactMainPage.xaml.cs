/*
 * Code-behind for a master-detail page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactMainPage : BaseViewMasterDetail
    {
        public ContactMainPage()
        {
            // Builds the XAML-declared elements, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
