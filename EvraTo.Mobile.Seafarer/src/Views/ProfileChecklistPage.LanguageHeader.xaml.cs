/*
 * Sets the profile checklist page's header to localized text when navigation initializes the page.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Prism.Navigation;
    using EvraTo.Mobile.Seafarer.AppLanguageHelper;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ProfileChecklistPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Creates a new instance of <see cref="ProfileChecklistPage"/>
        /// </summary>
        public ProfileChecklistPage() : base()
        {
            this.InitializeComponent();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The navigation parameters go unused here. ProfileHeader is declared in the XAML, so
            // it exists only after the constructor has called InitializeComponent.
            this.ProfileHeader.Text = AppLanguage.ApplyLanguage("${ProfileAndSettings.Text}");
        }
    }
}
