using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Web view of the app's content pages (CMS, web content, V-Loyalty, job forms).
    /// </summary>
    public class VWebView : WebView
    {
    }
}
