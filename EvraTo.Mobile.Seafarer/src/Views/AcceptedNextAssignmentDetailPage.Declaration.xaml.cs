using Prism.Navigation;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptedNextAssignmentDetailPage : BaseViewMasterDetail
    {
    }
}
