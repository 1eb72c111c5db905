using Microsoft.AppCenter.Analytics;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseOverviewPage : BaseViewMasterDetail
    {
    }
}
