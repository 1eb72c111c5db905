/*
 * Code-behind for a BaseView page whose layout is defined in XAML, compiled at build time; the
 * constructor only builds that layout.
 */
using EvraTo.Mobile.Seafarer.CustomRenderer;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls.ListView;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMedicalDetailsPage : BaseView
    {
        public ViewMedicalDetailsPage()
        {
            // Creates the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
