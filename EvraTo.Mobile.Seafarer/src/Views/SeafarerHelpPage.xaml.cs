/*
 * Code-behind for a XAML page on BaseView, its markup compiled ahead of time.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerHelpPage : BaseView
    {
        public SeafarerHelpPage()
        {
            // Builds the XAML-declared elements; none exist before this call.
            InitializeComponent();
        }
    }
}
