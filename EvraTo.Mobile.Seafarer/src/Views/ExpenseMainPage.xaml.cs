/*
 * Page deriving from BaseViewMasterDetail whose layout comes from XAML compiled at build time.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        public ExpenseMainPage()
        {
            // Builds the XAML-declared elements; code using them must follow this call.
            InitializeComponent();
        }
    }
}
