/*
 * Code-behind for a master-detail XAML page; constructing it builds the controls declared in its
 * markup.
 */
using Prism.Navigation;
using Telerik.XamarinForms.Primitives;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : BaseViewMasterDetail
    {
        /// <summary>
        /// XamlCompilation compiles that markup at build time.
        /// </summary>
        public CalendarPage() => InitializeComponent();
    }
}
