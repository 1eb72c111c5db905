using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    /// <summary>
    /// Page to display the links to the app policies
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeafarerAppPolicyPage : BaseViewMasterDetail
    {
        public SeafarerAppPolicyPage()
        {
            // Builds the XAML layout, whose policy rows pass command parameters 1 to 4 to
            // NavigateToPolicyCommand.
            InitializeComponent();
        }
    }
}
