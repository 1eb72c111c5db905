using Telerik.XamarinForms.DataControls.ListView;
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class MobileAppMessagePage : BaseViewMasterDetail
    {
    }
}
