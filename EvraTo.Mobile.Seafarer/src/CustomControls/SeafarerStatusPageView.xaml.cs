/*
 * Code-behind for a Xamarin.Forms content view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerStatusPageView : ContentView
    {
        public SeafarerStatusPageView()
        {
            // Builds the elements declared in the XAML, so named elements stay null until this
            // call.
            InitializeComponent();
        }
    }
}
