/*
 * Xamarin.Forms page code-behind whose constructor builds the layout declared in its compiled
 * XAML.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationCodePage : BaseView
    {
        public VerificationCodePage()
        {
            // Creates the XAML-declared elements, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
