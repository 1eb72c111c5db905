/*
 * Code-behind for a XAML-defined login page derived from BaseView; it adds no logic of its own.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.Behaviors;
using Telerik.XamarinForms.Barcode;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginSeafarerPage : BaseView
	{
		public LoginSeafarerPage()
		{
			// Builds the controls declared in the compiled XAML; named elements stay null until
			// this runs.
			InitializeComponent();
		}
	}
}
