/*
 * Constructs the page and builds its controls from XAML that is compiled at build time.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserTasksDetailPage : BaseViewMasterDetail
    {
        public UserTasksDetailPage()
        {
            // Fields for XAML-named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
