/*
 * Code-behind for a page whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddEditPlaceOfBirthPage : BaseViewMasterDetail
    {
        public AddEditPlaceOfBirthPage()
        {
            // Builds the XAML-declared controls, which stay null until this call returns.
            InitializeComponent();
        }
	}
}
