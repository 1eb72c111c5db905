/*
 * Code-behind for a page whose XAML is compiled at build time and loaded when the page is
 * constructed.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailabilityPage : BaseView
    {
        public AvailabilityPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
