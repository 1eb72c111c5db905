using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Shows the upload guidelines of a document type; the text arrives through
    /// DocGuidlinesEvent and the close icon pops the popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocGuidlinesPopUp : PopupPage
    {
        public DocGuidlinesPopUp()
        {
            InitializeComponent();
        }
    }
}
