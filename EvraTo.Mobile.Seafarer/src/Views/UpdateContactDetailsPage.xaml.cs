/*
 * Code-behind that turns taps on frames into focus on the country or state picker.
 */
using System;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateContactDetailsPage : BaseView
    {        
        public UpdateContactDetailsPage()
        {
            InitializeComponent();         
        }

        void OnCountryFrameTapped(object sender, EventArgs args)
        {            
            // Focusing a picker opens its list, so tapping the frame acts like tapping the picker.
            countryPicker.Focus();
        }

        void OnStateFrameTapped(object sender, EventArgs e)
        {
            // States depend on the chosen country, so without one the view model is asked to
            // prompt for a country instead.
            CountriesResponse countriesSelectedItem = (BindingContext as UpdateContactDetailsPageViewModel).CountriesSelectedItem;
            if (countriesSelectedItem != null)
            {
                statePicker.Focus();
            }
            else
            {
                (BindingContext as UpdateContactDetailsPageViewModel).ShowSelectCountry();
            }
        }
    }
}
