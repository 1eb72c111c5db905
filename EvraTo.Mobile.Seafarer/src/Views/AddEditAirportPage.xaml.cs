/*
 * Code-behind for a page where the user picks a country and an airport. Tapping a frame moves
 * focus into its picker, and choosing an airport suggestion writes it into the page's view model.
 */
using System;
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditAirportPage : BaseViewMasterDetail
    {
        public AddEditAirportPage()
        {            
            InitializeComponent();
        }


        /// <summary>
        /// The whole frame acts as a touch target for the picker inside it.
        /// </summary>
        void OnCountryFrameTapped(object sender, EventArgs args)
        {
            countryPicker.Focus();
        }

        void OnAirportFrameTapped(object sender, EventArgs args)
        {
            airportPicker.Focus();
        }

        /// <summary>
        /// Both casts throw InvalidCastException unless the binding context is an
        /// AddEditAirportPageViewModel and the chosen item is an AirportDetails.
        /// </summary>
        private void airportPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            ((AddEditAirportPageViewModel)BindingContext).SelectedAirport = (AirportDetails)e.DataItem;
        }

        private void airportPicker_Unfocused(object sender, FocusEventArgs e)
        {

        }
    }
}
