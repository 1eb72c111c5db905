/*
 * Code-behind for a Xamarin.Forms page whose only job is loading its XAML layout.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class CreateUserAccountPage : BaseView
    {
        public CreateUserAccountPage()
        {
            // Without this call, none of the XAML-declared controls are created.
            InitializeComponent();
        }
    }
}
