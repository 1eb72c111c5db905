/*
 * Hosts a web view whose loading overlay shows while a page loads and hides once navigation ends,
 * with buttons that step through its history.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenWebUrlPage : BaseView
    {
        public OpenWebUrlPage()
        {
            InitializeComponent();
            // Handlers are attached after InitializeComponent, which creates the named elements.
            InAppBrowser.Navigating += InAppBrowser_Navigating;
            InAppBrowser.Navigated += InAppBrowser_Navigated;
        }

        void InAppBrowser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Navigated fires whatever the result, so a failed or cancelled load also hides the
            // overlay.
            LoadingScreen.IsVisible = false;
        }

        void InAppBrowser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            LoadingScreen.IsVisible = true;
        }

        async void OnBackButtonClicked(object sender, System.EventArgs e)
        {
            // Web history is walked first; only when it is exhausted is this page popped.
            if (InAppBrowser.CanGoBack)
            {
                InAppBrowser.GoBack();
            }
            else
            {
                await this.Navigation.PopAsync();
            }
        }

        void OnForwardButtonClicked(object sender, System.EventArgs e)
        {
            // With no forward history the button does nothing.
            if (InAppBrowser.CanGoForward)
            {
                InAppBrowser.GoForward();
            }
        }
    }
}
