/*
 * Code-behind for a compiled XAML page whose tap handler moves focus to the marital status picker,
 * which opens its selection list.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaritalStatusAddEditPage : BaseViewMasterDetail
    {
        public MaritalStatusAddEditPage()
        {
            // Creates the XAML controls, including maritalStatusPicker, before the tap handler
            // uses them.
            InitializeComponent();
        }

        void OnMaritalStatusFrameTapped(object sender, System.EventArgs args)
        {
            maritalStatusPicker.Focus();
        }
    }
}
