/*
 * Builds the expense master-detail page, hiding its navigation bar and back button inside a
 * NavigationPage, then loading its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpenseMainPage : BaseViewMasterDetail
	{
		public ExpenseMainPage ()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			NavigationPage.SetHasBackButton(this, false);
			InitializeComponent ();
		}
	}
}
