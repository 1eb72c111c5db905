using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountVerificationPage : BaseView
    {
        public CreateAccountVerificationPage()
        {
            // Builds the controls declared in the page's XAML, lblResendCode among them.
            InitializeComponent();
        }
    }
}
