/*
 * Code-behind for a popup page whose content is defined in XAML; its constructor only loads that
 * markup.
 */
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectTravelBookingPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        public RejectTravelBookingPopUp()
        {
            // Builds the XAML content and assigns named elements, so it must run before anything
            // touches them.
            InitializeComponent();
        }
    }
}
