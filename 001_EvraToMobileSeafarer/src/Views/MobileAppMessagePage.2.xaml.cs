using System;

using Prism.Commands;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MobileAppMessagePage : BaseViewMasterDetail
	{
		public MobileAppMessagePage ()
		{
			InitializeComponent ();
		}

		protected override bool OnBackButtonPressed()
		{
			var parent = this.Parent;
			Type parentType = parent.GetType();

			// Exact type match: a parent derived from CarouselPage falls through and the press is
			// swallowed.
			if (parentType == typeof(CarouselPage))
			{
				// Returning true consumes the press, so focus on the navigation page's current
				// page blocks the back action.
				if (this.NavigationPage != null && this.NavigationPage.CurrentPage.IsFocused)
				{
					return true;
				}
				else
				{
					var vm2 = (BaseViewModel)this.BindingContext;
					DelegateCommand DC = vm2.DefaultBack;

					// Without DefaultBack, the base handling decides whether the page is popped.
					if (DC != null)
					{ DC.Execute(); return true; }
					else
					{ return base.OnBackButtonPressed(); }
				}
			}

			return true;
		}
	}
}
