using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Popup informing the user about office mode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfficeModePopUp : PopupPage
    {

        /// <summary>
        /// Initializes a new instance of <see cref="OfficeModePopUp"/>
        /// </summary>
        public OfficeModePopUp()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false; // keep popup open when background clicked
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button never
        /// dismisses the popup; only the close command in the view model can close it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
