/*
 * Xamarin.Forms page built on BaseView, whose XAML is compiled at build time and loaded on
 * construction.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocUploadStatusPage : BaseView
    {
        public DocUploadStatusPage()
        {
            // Builds the controls declared in the XAML; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
