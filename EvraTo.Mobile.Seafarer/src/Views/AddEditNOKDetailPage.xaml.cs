/*
 * Builds the page from its compiled XAML and sends taps on each surrounding frame to the matching
 * picker, giving that picker focus. Each handler ignores its sender and event arguments.
 */
using System;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditNOKDetailPage : BaseView
    {
        public AddEditNOKDetailPage()
        {
            // This must run before any tap handler fires, because it creates the named pickers
            // that the handlers call.
            InitializeComponent();
        }

        private void OnGenderFrameTapped(object sender, EventArgs e)
        {
            // The same one-line pattern repeats for every frame below.
            CustomPickerGender.Focus();
        }

        private void OnCountriesFrameTapped(object sender, EventArgs e)
        {
            CustomPickerCountries.Focus();
        }

        private void OnNationalitiesFrameTapped(object sender, EventArgs e)
        {
            CustomPickerNationalities.Focus();
        }

        private void OnRelationshipsFrameTapped(object sender, EventArgs e)
        {
            CustomPickerRelationships.Focus();
        }

        private void OnTelephoneCountryCodeFrameTapped(object sender, EventArgs e)
        {
            CustomPickerTelephoneCountryCodes.Focus();
        }

        private void OnMobileNumberCountryCodeFrameTapped(object sender, EventArgs e)
        {
            // The mobile picker is separate from the telephone one, so each number keeps its own
            // country code.
            CustomPickerMobileCountryCodes.Focus();
        }
    }
}
