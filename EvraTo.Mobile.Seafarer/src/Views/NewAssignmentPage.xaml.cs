/*
 * Code-behind for a page that derives from BaseView; its constructor builds the layout compiled
 * from XAML.
 */
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAssignmentPage : BaseView
    {
        public NewAssignmentPage()
        {
            // Named XAML elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
