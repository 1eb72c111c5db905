/*
 * Builds the expense master-detail page: the base class gets the navigation service, the
 * "ListPage" name and repository parameters, then a platform service is resolved and the XAML
 * loaded.
 */
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Factories;
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpenseMainPage : BaseViewMasterDetail
	{
		public ExpenseMainPage(INavigationService navigationService, IServices services, RepoParam repoParam, ViewModelFactories vmFactories) : base(navigationService, "ListPage", repoParam)
		{
			// The resolved instance is not kept; the lookup runs before InitializeComponent builds
			// the page.
			services.DependencyService.Get<IScreenOrientationBehavior>();
			InitializeComponent();
		}
	}
}
