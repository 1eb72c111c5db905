/*
 * Builds the page by loading its XAML layout, which the XamlCompilation attribute compiles at
 * build time.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditNOKDetailPage : BaseView
    {
        public AddEditNOKDetailPage()
        {
            // Named XAML elements stay null until this runs, so any later constructor code must
            // come after it.
            InitializeComponent();


        }
    }
}
