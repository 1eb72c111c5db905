/*
 * Builds the companion add/edit page by loading its compiled XAML layout, then setting a localized
 * page title.
 */
using Xamarin.Forms.Xaml;
using CustomPicker = EvraTo.Mobile.Seafarer.CustomControls.CustomPicker;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditCompanionPage : BaseViewMasterDetail
    {
        public AddEditCompanionPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this overrides any Title the XAML sets.
            this.Title = AppResource.pageAddEditCompanionTitle;
        } 
    }
}
