/*
 * Supplies the schedule page's parameterless constructor; the class is partial, derives from
 * BaseViewMasterDetail and has its XAML compiled at build time.
 */
using EvraTo.Mobile.Seafarer.Data;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.Services.Applicative;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : BaseViewMasterDetail
    {
        #region bootstrap

        public SchedulePage() : base()
        {
            // Creates the controls declared in this page's XAML markup, so code must not use named
            // elements from that markup before this call.
            this.InitializeComponent();

        }

        #endregion
    }
}
