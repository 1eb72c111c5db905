using Plugin.Media;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Badge;
using EvraTo.Mobile.Seafarer.Data.Events;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using EvraTo.Mobile.Seafarer.Events;
using Plugin.Permissions.Abstractions;
using Plugin.Connectivity;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Helpers;
using EvraTo.Mobile.Seafarer.Resx;
using EvraTo.Mobile.Seafarer.Controls.Views;
using EvraTo.Mobile.Seafarer.Validation;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Views
{
	public partial class AddExpense : BaseViewMasterDetail
	{
	}
}
