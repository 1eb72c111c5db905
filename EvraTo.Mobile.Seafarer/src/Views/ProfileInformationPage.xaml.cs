using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    /// <summary>
    /// Code behind for the ProfileInformationPage XAML view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileInformationPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileInformationPage"/> class.
        /// </summary>
        public ProfileInformationPage()
        {
            // Builds the XAML-declared elements; named elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
