/*
 * Routes links from the loyalty page's embedded web view. PDF links, two fixed support addresses
 * and any URL containing "facebook" in any letter case open through the device launcher. The
 * in-view load is then cancelled for those links, so the page stays where it was.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VLoyaltyPage : BaseViewMasterDetail
    {
        public VLoyaltyPage()
        {
            InitializeComponent();
        }

        private void CmsDetailView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                // The extension test is case-sensitive, so a link ending in ".PDF" still loads
                // inside the web view.
                if (e.Url.EndsWith(".pdf"))
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                    // Setting Cancel stops the web view from also navigating to the link the
                    // launcher opened.
                    e.Cancel = true;
                }
                if ((e.Url.Equals("https://support.crewhelp.example/support/home")) || (e.Url.Equals("https://support.crewhelp.example/support/solutions/76000004548"))|| e.Url.ToLower().Contains("facebook"))
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {

            }
        }

        private void CmsDetailView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {

            }
            catch (Exception)
            {

            }
        }

 
    }
}
