/*
 * Code-behind for a compiled XAML page on BaseViewMasterDetail that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerTravelDetailsPage : BaseViewMasterDetail
    {
        public SeafarerTravelDetailsPage()
        {
            // Builds the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
