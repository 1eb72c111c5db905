/*
 * Gives the page its parameterless constructor, which builds the layout declared in XAML that is
 * compiled at build time.
 */
using FFImageLoading.Forms;
using Prism.Commands;
using Telerik.XamarinForms.DataControls;
using EvraTo.Mobile.Seafarer.Controls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Models.FlowItems;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpenseMainPage : BaseViewMasterDetail
	{
		public ExpenseMainPage()
		{
			// Must run first: elements named in the XAML stay null until this call loads them.
			InitializeComponent();
		}
	}
}
