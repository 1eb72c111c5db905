/*
 * Code-behind for a reusable ContentView whose XAML layout is compiled at build time, not parsed
 * at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerCreateAccountStatusPageView : ContentView
    {


        public SeafarerCreateAccountStatusPageView()
        {
            // Creates the XAML-declared child elements; named ones are null until this call runs.
            InitializeComponent();
        }

    }
}
