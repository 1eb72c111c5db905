/*
 * Code-behind for a compiled XAML page deriving from BaseViewMasterDetail, built entirely by its
 * markup.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuContentPage : BaseViewMasterDetail
    {
        public MenuContentPage()
        {
            // Creates the markup-defined elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
