/*
 * Declares a verification page whose XAML markup is compiled at build time rather than parsed at
 * runtime.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CreateAccountVerificationPage : EvraTo.Mobile.Seafarer.Views.BaseView
    {
        public CreateAccountVerificationPage()
        {
            // Builds the page's XAML-defined elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
