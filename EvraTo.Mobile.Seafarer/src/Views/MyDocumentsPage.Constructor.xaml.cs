/*
 * Builds the page's XAML-compiled view when the page is constructed.
 */
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDocumentsPage : BaseViewMasterDetail
    {
        public MyDocumentsPage()
        {
            // Loads the compiled XAML layout, so named elements are set only after this call.
            InitializeComponent();
        }
    }
}
