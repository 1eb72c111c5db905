using Rg.Plugins.Popup.Extensions;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views.Others;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayslipPage : BaseViewMasterDetail
    {
    }
}
