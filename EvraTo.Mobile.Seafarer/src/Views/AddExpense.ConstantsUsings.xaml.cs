using EvraTo.Mobile.Seafarer.Constants.Enums;
using EvraTo.Mobile.Seafarer.Constants.Helpers;
using EvraTo.Mobile.Seafarer.Data.ApiResponse;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddExpense : BaseViewMasterDetail
    {
    }
}
