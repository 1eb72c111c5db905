/*
 * Xamarin.Forms page deriving from BaseView, whose layout is defined in XAML and loaded when the
 * page is constructed.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewMedicalDetailsPage : BaseView
    {
        public ViewMedicalDetailsPage()
        {
            // Elements named in the XAML stay null until this call returns.
            InitializeComponent();            
        }        
    }
}
