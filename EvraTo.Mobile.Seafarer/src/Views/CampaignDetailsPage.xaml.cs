/*
 * Sizes the page's CmsView to fill the main display once the XAML is loaded.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CampaignDetailsPage : BaseViewMasterDetail
	{
		public CampaignDetailsPage()
		{
            InitializeComponent();
            // Dividing pixels by density gives device-independent units; for example, 1080 px at
            // density 3 requests 360.
            CmsView.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            CmsView.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
        }
	}
}
