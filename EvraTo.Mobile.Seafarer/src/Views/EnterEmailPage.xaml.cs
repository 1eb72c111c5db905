/*
 * Loads its controls from compiled XAML; it extends BaseView directly, not the drawer detail base.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterEmailPage : BaseView
    {
        public EnterEmailPage()
        {
            InitializeComponent();
        }
    }
}
