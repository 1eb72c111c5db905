using Microsoft.AppCenter.Analytics;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using EvraTo.Mobile.Seafarer.Enums;
using EvraTo.Mobile.Seafarer.Extensions;
using EvraTo.Mobile.Seafarer.Helpers;
using EvraTo.Mobile.Seafarer.PopupModels;
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAssignmentPage : BaseView{}
}
