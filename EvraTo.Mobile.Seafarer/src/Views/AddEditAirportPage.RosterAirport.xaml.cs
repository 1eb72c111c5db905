/*
 * Code-behind for the airport add/edit page, taking its setup from Prism navigation parameters and
 * sending the chosen airport back through the view model. OnNavigatingTo copies the parameters
 * into the bound AddEditAirportViewModel and caches the warning list and type in fields.
 * SaveAndAdd later reads those cached fields after validation succeeds. The item template and
 * FindResource resolve styles from the page first, then from the application.
 */
using System;
using Prism.Navigation;
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Helpers;
using EvraTo.Mobile.Seafarer.Model;
using EvraTo.Mobile.Seafarer.Models.Airport;
using EvraTo.Mobile.Seafarer.Validations;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditAirportPage : BaseViewMasterDetail
    {
        private ValidationViewModel validationViewModel;
        private AddEditAirportViewModel _viewModel;
        /// <summary>
        /// Warning list and roster type from navigation, cached until SaveAndAdd hands them to the
        /// view model.
        /// </summary>
        private EventArgs _argument;
        private Int32 _type;

        protected override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            validationViewModel = BindingContext as ValidationViewModel;

            // The page returns here before reading any parameter, so _viewModel stays unset when
            // the binding context offers no validations.
            if (validationViewModel?.Validations == null)
                return;

            _viewModel = BindingContext as AddEditAirportViewModel;
            // A missing or non-bool entry becomes false through the as-cast and the
            // null-coalescing fallback.
            _viewModel.IsEdit = parameters["IsEdit"] as bool? ?? false;
            _viewModel.IsMasterSwitch = parameters["IsMasterSwitch"] as bool? ?? false;
            _viewModel.AirportDataProvider = parameters["AirportDataProvider"] as AutoCompleteDataProvider;
            // FillModel runs only when edit data was passed, so an add keeps the view model's
            // defaults.
            if (parameters.TryGetValue("EditParameters", out EditParameters parameter))
                _viewModel.FillModel(parameter);

            
            if(parameters.TryGetValue("WarningList", out EventArgs args))
                _argument = args;

            if(parameters.TryGetValue("Type", out Int32 type))
                _type = type;
        }

        private async void SaveAndAdd(object sender, System.EventArgs e)
        {
            var selectedAirport = airportPicker.SelectedItem as AutoCompleteSearchItem;
            // DateValidation is called on its own line, so it runs even when no airport is
            // selected.
            var validateDate = validationViewModel.DateValidation(is_date: true);
            if (selectedAirport != null && validationViewModel.AreValid && validateDate)
            {
                var item = new ItemPickerData
                {
                    Text = selectedAirport.Key
                };

                // The country code is copied only when the picker holds an ItemPickerData; a null
                // Id is stored as Guid.Empty.
                if (countryPicker.SelectedItem is ItemPickerData)
                {
                    var selectedData = countryPicker.SelectedItem as ItemPickerData;
                    _viewModel.SelectedCountryData.CountryCodeId = selectedData.Id ?? default(Guid);
                }

                // The airport key is both committed to the model and carried as the returned
                // item's Text.
                EditParameters editParameters = _viewModel.CommitChanges(selectedAirport.Key);
                NavigationParameters parameters = new NavigationParameters();
                
                // Apart from the IsEdit value, both branches set the same warning list and type.
                if (_viewModel.IsEdit)
                {
                    parameters.Add("IsEdit", true);
                    if(_argument != null)
                    {
                        _viewModel.WarningList = _argument as EventArgs;
                    }
                    if(_type != null)
                    {
                        _viewModel.SelectedType = _type;
                    }
                }
                else
                {
                    parameters.Add("IsEdit", false);
                    if (_argument != null)
                    {
                        _viewModel.WarningList = _argument as EventArgs;
                    }
                    if (_type != null)
                    {
                        _viewModel.SelectedType = _type;
                    }
                }

                // The master-switch flag from navigation decides which page receives the result.
                if (_viewModel.IsMasterSwitch)
                    await _viewModel.NavigateToMasterRosterPage(item, editParameters, parameters);
                else
                    await _viewModel.NavigateToRosterAirPort(item, editParameters, parameters);
            }
        }

        /// <summary>
        /// Each cell is a label bound to AirportDisplayName and styled from resources resolved by
        /// FindResource.
        /// </summary>
        private DataTemplate CreateAirportItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(5),
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, "AirportDisplayName");
                label.Style = (Style)FindResource("InterSemiBoldBaseFontLabel");
                label.TextColor = (Color)FindResource("MarineBlack");

                return new ViewCell { View = label };
            });
        }

        /// <summary>
        /// A key in the page's own Resources wins; otherwise the application-wide dictionary is
        /// used.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
