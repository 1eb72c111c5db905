using Prism.Navigation;
using Prism.Services;

using EvraTo.Mobile.Seafarer.Constants;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views.Common;

using Telerik.XamarinForms.DataControls.ListView.Commands;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SeaServiceHistoryPage : BaseView
    {
    }
}
