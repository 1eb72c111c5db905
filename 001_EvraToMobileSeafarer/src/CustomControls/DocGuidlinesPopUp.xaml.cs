using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Shows a document type's upload guidelines over the upload pages; DocGuidlinesPopUpViewModel
    /// gives the text and closes it.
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
