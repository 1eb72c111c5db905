/*
 * Code-behind for a stack layout whose content is declared in compiled XAML; it adds no logic of
 * its own.
 */
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignmentInformationView : StackLayout
    {
        public AssignmentInformationView()
        {
            // Builds the child views from the XAML, so named child elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
