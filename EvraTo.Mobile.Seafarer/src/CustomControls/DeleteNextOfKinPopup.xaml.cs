/*
 * A popup page whose content comes entirely from its compiled XAML markup, loaded when
 * constructed.
 */
using Prism.Ioc;
using Prism.Unity;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteNextOfKinPopup : PopupPage
    {
        public DeleteNextOfKinPopup()
        {
            // Builds the XAML-defined elements, so they exist only after this call.
            InitializeComponent();
        }
    }
}
