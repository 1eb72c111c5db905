/*
 * Lets the user choose a security country and a tax country through autocomplete pickers. Tapping
 * a frame reveals and focuses the matching picker. Picking a suggestion stores that country on the
 * page's view model.
 */
using System;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Input.AutoComplete;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurityAndTaxUpdatePage : BaseViewMasterDetail
    {
        public SecurityAndTaxUpdatePage() 
        {
            InitializeComponent();    
        }

        /// <summary>
        /// Reveals the security picker and hides the label that showed in its place.
        /// </summary>
        void OnSecurityCountryFrameTapped(object sender, EventArgs args)
        {
            securityCountryTypePicker.Focus();
            securityCountryTypePicker.IsVisible = true;
            securityCountryLabel.IsVisible = false;
        }

        void OnTaxCountryFrameTapped(object sender, EventArgs args)
        {
            taxCountryTypePicker.Focus();
            taxCountryTypePicker.IsVisible = true;
        }

        private void countrySecurityPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            // The direct cast throws InvalidCastException if BindingContext is some other type,
            // and a null context fails on the next line.
            SecurityAndTaxUpdatePageViewModel sameViewModel = (SecurityAndTaxUpdatePageViewModel)BindingContext;
            // The cast needs the picker's items to be CountriesResponse objects. The selected item
            // then replaces the view model's security country.
            sameViewModel.SelectedSecurityCountries = (CountriesResponse)(e.DataItem);
        }

        private void countryTaxPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            SecurityAndTaxUpdatePageViewModel sameViewModel = (SecurityAndTaxUpdatePageViewModel)BindingContext;
            // This is the same as the security handler, but it sets the tax country.
            sameViewModel.SelectedTaxCountries = (CountriesResponse)(e.DataItem);
        }

        private void taxCountryTypePicker_Unfocused(object sender, FocusEventArgs e)
        {
        }

        private void securityCountryTypePicker_Unfocused(object sender, FocusEventArgs e)
        {
        }
    }
}
