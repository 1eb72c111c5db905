/*
 * Loads the page's XAML markup at runtime, then looks up a navigation bar and a progress indicator
 * by name and stores them in private fields for the rest of the page class.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\AppraisalDetailsPage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class AppraisalDetailsPage : global::EvraTo.Mobile.Seafarer.Views.Base.BaseViewMasterDetail
	{
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::EvraTo.Mobile.Seafarer.CustomControls.NavigationBar ControlNavigationBar;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::EvraTo.Mobile.Seafarer.CustomControls.ProgressIndicator ControlActivityIndicator;
		
		private void __InitComponentRuntime()
		{
			// This must run before the lookups, because named elements enter the page's name scope
			// only when the markup is loaded.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(AppraisalDetailsPage));
			// The lookup string must match the element's name in the markup exactly.
			ControlNavigationBar = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::EvraTo.Mobile.Seafarer.CustomControls.NavigationBar>(this, "ControlNavigationBar");
			ControlActivityIndicator = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::EvraTo.Mobile.Seafarer.CustomControls.ProgressIndicator>(this, "ControlActivityIndicator");
		}
	}
}
