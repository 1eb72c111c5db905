/*
 * Code-behind for a page that only loads its XAML layout, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;
namespace EvraTo.Mobile.Seafarer.Views {
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsPage : BaseView {
        public TermsAndConditionsPage() {
            // Without this call, none of the XAML-declared controls are created.
            this.InitializeComponent();
        }
    }
}
