/*
 * Code-behind for a XAML-compiled page that only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordPage : BaseView
	{
		public ForgotPasswordPage()
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
