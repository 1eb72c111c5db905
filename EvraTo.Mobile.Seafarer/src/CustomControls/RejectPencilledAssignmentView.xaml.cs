/*
 * Code-behind for a content view whose XAML markup is compiled at build time and loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectPencilledAssignmentView : ContentView
    {
        #region - Constructor -

        public RejectPencilledAssignmentView()
        {
            // Builds the view's children from the XAML; named elements stay null until this call
            // returns.
            InitializeComponent();
        }

        #endregion
    }
}
