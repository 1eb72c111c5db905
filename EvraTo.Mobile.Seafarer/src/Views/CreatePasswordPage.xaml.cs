/*
 * Xamarin.Forms page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePasswordPage : BaseView
    {
        public CreatePasswordPage()
        {
            // Builds the XAML-declared controls, so they can be used only after this call.
            InitializeComponent();
        }
    }
}
