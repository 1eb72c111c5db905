/*
 * Xamarin.Forms page, derived from BaseView, whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VesselDetailsPage : BaseView
    {
        public VesselDetailsPage()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
