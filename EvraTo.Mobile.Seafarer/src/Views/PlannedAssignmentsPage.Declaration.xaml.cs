using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.MobileSeafarer.Helpers;
using EvraTo.Mobile.Seafarer.Services.Navigation;
using Prism.Navigation;
using Telerik.XamarinForms.DataControls.ListView;
using EvraTo.Mobile.Seafarer.Views.BaseTemplates;
using Xamarin.Forms.Internals;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Essentials;
using EvraTo.MobileSeafarer.Validations;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
    }
}
