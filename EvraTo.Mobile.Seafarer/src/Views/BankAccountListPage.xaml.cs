/*
 * Code-behind for a page built on BaseViewMasterDetail, with its XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankAccountListPage : BaseViewMasterDetail
    {
        public BankAccountListPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
