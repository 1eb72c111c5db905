/*
 * Code-behind for a XAML page built on BaseView, compiled at build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SafetyPage : BaseView
	{
		public SafetyPage ()
		{
			// Builds the page's controls from its XAML; they are unset before this call.
			InitializeComponent ();
		}
	}
}
