/*
 * Code-behind for a page whose layout is compiled from its XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextOfKinListPage : BaseView
    {
        public NextOfKinListPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
