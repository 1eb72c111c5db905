using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage
    {
        public MasterPage()
        {

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // listView exists only after InitializeComponent. This handler also fires when
            // DrawerPage clears the selection to null, and closing the drawer again then does no
            // harm.
            MenuPage.listView.ItemSelected += MenuChanged;
            //When using different plaform devices, disable gesture event for iOS
            if (Device.RuntimePlatform == "iOS") IsGestureEnabled = false;

        }

        void MenuChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // menu clicked, hide the panel
            IsPresented = false;
        }
    }
}
