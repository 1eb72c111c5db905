/*
 * Code-behind for a page derived from BaseViewMasterDetail, with its XAML compiled at build time.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailPage : BaseViewMasterDetail
    {
        public MessageDetailPage()
        {
            // Creates the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
