/*
 * Supplies the parameterless constructor for a partial page class derived from
 * BaseViewMasterDetail, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.CommunityToolkit.UI.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Markup;

using TextAlignment = Xamarin.Forms.TextAlignment;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ReportSafetyQuestionPage : BaseViewMasterDetail
    {
        public ReportSafetyQuestionPage()
        {
            // Builds the controls declared in XAML, so code that touches them must run after this
            // call.
            InitializeComponent();
        }

    }
}
