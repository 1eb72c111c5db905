/*
 * Code-behind for a Grid control whose layout comes from its XAML, compiled at build time.
 */
using EvraTo.Mobile.Seafarer.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPencilledAssignment : Grid
	{
		public FirstPencilledAssignment ()
		{
			// Loads the XAML-declared children; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
