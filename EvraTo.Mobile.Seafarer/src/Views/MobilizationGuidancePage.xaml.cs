/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MobilizationGuidancePage : ContentPage
	{
		public MobilizationGuidancePage()
		{
			// Builds the layout from the XAML; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
