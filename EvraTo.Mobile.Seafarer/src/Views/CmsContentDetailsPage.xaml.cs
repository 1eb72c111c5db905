using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmsContentDetailsPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Sizes the web view to the whole display once, at construction; rotation does not update
        /// these requests.
        /// </summary>
        public CmsContentDetailsPage()
        {
            InitializeComponent();
            // MainDisplayInfo reports physical pixels, not device-independent units, so the
            // sizes are divided by the display density.
            CmsDetailView.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            CmsDetailView.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        }
    }
}
