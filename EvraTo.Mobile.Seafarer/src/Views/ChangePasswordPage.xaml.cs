/*
 * Code-behind for a XAML-compiled page built on BaseView, whose constructor only loads the page's
 * markup.
 */
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : BaseView
    {
        public ChangePasswordPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
