using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddExpense : BaseViewMasterDetail
    {
    }
}
