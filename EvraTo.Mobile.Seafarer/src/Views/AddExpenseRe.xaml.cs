using Telerik.XamarinForms.Input;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Data;

using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;


namespace EvraTo.Mobile.Seafarer.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AddExpense : BaseViewMasterDetail {

		/// <summary>
		/// Loads the page's XAML layout; the XamlCompilation attribute means it was compiled ahead
		/// of time, so markup errors surface at build time rather than here.
		/// </summary>
		public AddExpense () {
			// Must run first in the constructor, because named elements from the XAML stay null
			// until this call builds them.
			InitializeComponent ();
			// The expense items, bank accounts and payment cards are shown with the templates
			// built in code (AddExpense.ExpenseItemTemplate, .BankDetailsTemplate and .PrepaidCardTemplate).
			AddExpenseName.ItemTemplate = new DataTemplate (LoadExpenseItemTemplate);
			BankAccountCollection.ItemTemplate = new DataTemplate (new BankDetailsTemplate ().LoadDataTemplate);
			PrepaidCardCollection.ItemTemplate = CreatePrepaidCardTemplate ();
		}
	}
}
