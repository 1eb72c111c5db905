/*
 * Defines a XAML popup page that the user cannot dismiss by tapping the background or pressing the
 * hardware back button.
 */
using DLToolkit.Forms.Controls;
using Rg.Plugins.Popup.Pages;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedBackPopUp : PopupPage {
        public FeedBackPopUp() {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
        }
        protected override bool OnBackButtonPressed() {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
    }
}
