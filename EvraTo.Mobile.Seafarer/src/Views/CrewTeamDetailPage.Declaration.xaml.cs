using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvraTo.Mobile.Seafarer.ViewModels;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrewTeamDetailPage : BaseViewMasterDetail
    {

    }
}
