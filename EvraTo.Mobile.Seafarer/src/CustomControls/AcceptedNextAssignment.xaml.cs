/*
 * Grid-derived control whose layout comes from its XAML, compiled at build time.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptedNextAssignment : Grid
    {
        public AcceptedNextAssignment()
        {
            // Loads the XAML-declared children into this grid.
            InitializeComponent();
        }
    }
}
