/*
 * Builds the AddExpense page by loading its XAML layout, which is compiled at build time, with
 * nullable reference checks on.
 */
#nullable enable
using Newtonsoft.Json;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.Data.Helpers;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.CustomControls;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddExpense : BaseViewMasterDetail
    {
        public AddExpense()
        {
            // Creates the controls declared in the XAML, so any code that uses them must run after
            // this call.
            InitializeComponent();
        }
    }
}
