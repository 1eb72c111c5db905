/*
 * Loads the page's XAML layout and nothing more; the page keeps no state or handlers of its own.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalListPage : ContentPage
    {
        public MedicalListPage()
        {
            InitializeComponent();

        }
    }
}
