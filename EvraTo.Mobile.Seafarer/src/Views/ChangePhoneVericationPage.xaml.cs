/*
 * Code-behind for a XAML-compiled page derived from BaseView; its constructor just loads the
 * markup layout.
 */
using Prism;
using Prism.Ioc;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePhoneVericationPage : BaseView
    {
        public ChangePhoneVericationPage()
        {
            // Builds the controls declared in the companion XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
