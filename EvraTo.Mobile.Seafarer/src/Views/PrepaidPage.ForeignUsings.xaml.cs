using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls.ListView;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Resources.Localization;
using EvraTo.Mobile.Seafarer.Controls.Themes;
using EvraTo.Mobile.Seafarer.Controls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Behaviors;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrepaidPage : BaseViewMasterDetail
	{
	}
}
