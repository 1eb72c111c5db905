/*
 * Constructs the page and loads its layout from the paired XAML file via InitializeComponent.
 */
using Xamarin.Forms;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Services;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
        public PlannedAssignmentsPage()
        {
            // Named XAML elements stay null until this call assigns them.
            InitializeComponent();
        }
    }
}
