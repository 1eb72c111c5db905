/*
 * Code-behind for a master-detail home page whose slide view builds each item view from a
 * template; construction errors are written to the console rather than thrown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseViewMasterDetail
    {
        public HomePage ()
        {
            try
            {
                InitializeComponent();
                // Runs after InitializeComponent, which creates slideView from the XAML; the
                // template calls CreateCampaignTaskView to build each item's view.
                slideView.ItemTemplate = new DataTemplate(CreateCampaignTaskView);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("HomePage error " + ex.ToString());
            }
        }

        private void slideView_SlidedToIndex(object sender, Telerik.XamarinForms.Primitives.SlideView.SlideViewSlidedToIndexEventArgs e)
        {

        }
    }
}
