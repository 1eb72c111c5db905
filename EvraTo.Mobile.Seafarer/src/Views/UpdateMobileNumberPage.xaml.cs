/*
 * Builds the compiled XAML page and, when a tap gesture fires, requests input focus on
 * countryPicker.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateMobileNumberPage : BaseView
    {
        public UpdateMobileNumberPage()
        {
            // Must run before any handler, since it creates the XAML elements and assigns named
            // fields such as countryPicker.
            InitializeComponent();
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            countryPicker.Focus();
        }
    }
}
