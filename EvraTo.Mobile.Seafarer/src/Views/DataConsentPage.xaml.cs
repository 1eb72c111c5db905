/*
 * Code-behind for a XAML-compiled Xamarin.Forms page that adds no logic beyond BaseView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataConsentPage : BaseView
    {
        public DataConsentPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
