/*
 * Page code-behind that only loads its XAML-compiled layout when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViewMedicalDetailsPage : BaseView
	{
		public ViewMedicalDetailsPage ()
		{
			// Named XAML elements stay null until this runs.
			InitializeComponent ();
		}
    }
}
