/*
 * Builds the airport add/edit page entirely in code: a title bar with a help button, a country
 * picker, an airport autocomplete box, a save button, and overlays for busy, status and guidance
 * content, all bound by property name to the binding context. Changing the country runs
 * GetAirportCommand through an event-to-command behavior, and the autocomplete box takes its
 * suggestions from the AirportDetails binding path, filtered by AirportFilter. When the airport
 * box loses focus or a suggestion is picked, its text is matched case-insensitively against this
 * page's AirportDetails list. The match, or an empty Airports if nothing matches, is written to
 * SelectedAirport on GetViewModelBody, or on ViewModelHeader when the body is null.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Services;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using EvraTo.Mobile.Seafarer.Behaviors;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Filter;
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditAirportPage : BaseViewMasterDetail
    {
        /// <summary>
        /// The focus and suggestion handlers search this page-level list, not the autocomplete's
        /// ItemsSource, so they only find matches once it has been filled. It binds two-way by
        /// default.
        /// </summary>
        public static readonly BindableProperty AirportDetailsProperty = BindableProperty.Create(
            nameof(AirportDetails),
            typeof(List<Models.Airports>),
            typeof(AddEditAirportPage), null, BindingMode.TwoWay);

        public List<Models.Airports> AirportDetails
        {
            get { return (List<Models.Airports>)GetValue(AirportDetailsProperty); }
            set { SetValue(AirportDetailsProperty, value); }
        }


        public AddEditAirportPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The resource dictionary is assigned before any GetStaticResource call so that local keys
        /// such as AirportFilter resolve before the lookup falls back to application resources.
        /// This method also assigns the two picker fields that the tap and validation handlers
        /// depend on.
        /// </summary>
        private void InitializeComponent()
        {
            var airportLabelStyle = new Style(typeof(Label));
            airportLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            airportLabelStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            airportLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            airportLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0, 0, 0) });

            var airportFilter = new AirportFilter();
            var resources = new ResourceDictionary
            {
                { "AirportLabelStyle", airportLabelStyle },
                { "booleanInversionConverterKey", new BooleanInversionConverter() },
                { "AirportFilter", airportFilter }
            };
            Resources = resources;
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Resources = resources;

            // Navigation bar title
            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(50, 0, 10, 0)
                    : Device.Idiom == TargetIdiom.Tablet ? new Thickness(0, 0, 70, 0) : new Thickness(),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "AirportPageTitle");

            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "AddEditAirportPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = GetStaticResource<string>("FontAwesomeSolidFontFamily"),
                    Glyph = "\uF05A",
                    Size = 20,
                    Color = Color.FromRgb(132, 132, 132)
                }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, "SeafarerHelpPageCommand");

            var headerButtonsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Children = { helpButton }
            };
            Grid.SetColumn(headerButtonsLayout, 1);

            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleGrid.Children.Add(titleLabel);
            titleGrid.Children.Add(headerButtonsLayout);
            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var mainGrid = new Grid
            {
                BackgroundColor = Color.White,
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 5, 0, 0) : new Thickness(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var formLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(42, 38, 56, 10),
                Spacing = 0
            };
            Grid.SetRow(formLayout, 1);

            var headingLabel = new Label
            {
                FontSize = 15,
                Style = GetStaticResource<Style>("InterSemiBoldBaseFontLabel"),
                TextColor = GetStaticResource<Color>("MarineBlack")
            };
            headingLabel.SetDynamicResource(Label.TextProperty, "InternationalAirportDetails");
            formLayout.Children.Add(headingLabel);

            // Country
            var countryCaptionLabel = new Label
            {
                FontSize = 13,
                TextColor = GetStaticResource<Color>("MarineBlack"),
                Style = GetStaticResource<Style>("InterSemiBoldBaseFontLabel")
            };
            countryCaptionLabel.SetDynamicResource(Label.TextProperty, "Country");

            var countryRequiredLabel = new Label
            {
                Text = "*",
                FontSize = 13,
                TextColor = GetStaticResource<Color>("TankerRed")
            };

            formLayout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 22, 0, 10),
                Spacing = 2,
                Children = { countryCaptionLabel, countryRequiredLabel }
            });

            var frameHeight = Device.RuntimePlatform == Device.iOS
                ? 36d
                : Device.RuntimePlatform == Device.Android ? 42d : 0d;

            var countryFrame = new Frame
            {
                Padding = new Thickness(0),
                AutomationId = "CountryPickerFrameLayout",
                BackgroundColor = Color.Transparent,
                BorderColor = GetStaticResource<Color>("lightGrey"),
                HasShadow = false,
                HeightRequest = frameHeight
            };
            var countryFrameTap = new TapGestureRecognizer();
            countryFrameTap.Tapped += OnCountryFrameTapped;
            countryFrame.GestureRecognizers.Add(countryFrameTap);

            var countryGrid = new Grid
            {
                Padding = new Thickness(5, 0, 10, 0),
                AutomationId = "CountryPickerLayout",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            countryPicker = new CustomPicker
            {
                ItemDisplayBinding = new Binding("Description"),
                TextColor = GetStaticResource<Color>("slateGreenWith90Opacity")
            };
            countryPicker.SetDynamicResource(Picker.TitleProperty, "PleaseSelectCountry");
            countryPicker.SetBinding(Picker.ItemsSourceProperty, "Countries");
            countryPicker.SetBinding(Picker.SelectedItemProperty, "CountriesSelectedItem", BindingMode.TwoWay);
            var countryChangedBehavior = new EventToCommandBehavior();
            countryChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectedIndexChanged");
            countryChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "GetAirportCommand");
            countryPicker.Behaviors.Add(countryChangedBehavior);
            countryGrid.Children.Add(countryPicker);

            var countryArrowLabel = new Label
            {
                AutomationId = "CountryDownArrowIcon",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = GetStaticResource<Style>("backNavigationFontAwesome"),
                Text = "\uF107",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(countryArrowLabel, 1);
            countryGrid.Children.Add(countryArrowLabel);

            countryFrame.Content = countryGrid;
            formLayout.Children.Add(countryFrame);

            // Airport
            var airportCaptionLabel = new Label
            {
                FontSize = 13,
                Style = GetStaticResource<Style>("InterSemiBoldBaseFontLabel"),
                TextColor = GetStaticResource<Color>("MarineBlack")
            };
            airportCaptionLabel.SetDynamicResource(Label.TextProperty, "AirportTitle");

            var airportRequiredLabel = new Label
            {
                Text = "*",
                FontSize = 13,
                TextColor = GetStaticResource<Color>("TankerRed")
            };

            formLayout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                Margin = new Thickness(0, 18, 0, 0),
                Children = { airportCaptionLabel, airportRequiredLabel }
            });

            var airportFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                HasShadow = false,
                HeightRequest = frameHeight
            };
            var airportFrameTap = new TapGestureRecognizer();
            airportFrameTap.Tapped += OnAirportFrameTapped;
            airportFrame.GestureRecognizers.Add(airportFrameTap);

            var airportGrid = new Grid
            {
                Padding = new Thickness(0, 0, 10, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            airportPicker = new RadAutoCompleteView
            {
                DisplayMode = SuggestionsDisplayMode.Plain,
                FontSize = 18,
                Filter = airportFilter,
                SuggestMode = SuggestMode.SuggestAppend,
                TextColor = GetStaticResource<Color>("slateGreenWith90Opacity"),
                TextSearchPath = "AirportDisplayName",
                VerticalOptions = LayoutOptions.Center,
                SuggestionViewHeight = 200,
                WatermarkTextColor = Color.Gray,
                SuggestionViewBackgroundColor = Color.FromRgb(229, 247, 245),
                Watermark = "Enter Airport name"
            };
            airportPicker.SetBinding(RadAutoCompleteView.ItemsSourceProperty, "AirportDetails");
            airportPicker.Unfocused += airportPicker_Unfocused;
            airportPicker.SuggestionItemSelected += airportPicker_SuggestionItemSelected;
            airportPicker.SetBinding(RadAutoCompleteView.TextProperty, new Binding("SelectedAirport.AirportDisplayName", BindingMode.TwoWay)
            {
                FallbackValue = "",
                TargetNullValue = ""
            });

            var suggestionItemTemplate = new DataTemplate();
            var suggestionItemTemplateLoader = new SuggestionItemTemplateLoader
            {
                parentValues = new object[] { suggestionItemTemplate, airportPicker, airportGrid, airportFrame, formLayout, mainGrid, this },
                root = this
            };
            ((IDataTemplate)suggestionItemTemplate).LoadTemplate = suggestionItemTemplateLoader.LoadDataTemplate;
            airportPicker.SuggestionItemTemplate = suggestionItemTemplate;
            airportGrid.Children.Add(airportPicker);

            var airportSearchLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Style = GetStaticResource<Style>("backNavigationFontAwesome"),
                Text = "\uF002",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(airportSearchLabel, 1);
            airportGrid.Children.Add(airportSearchLabel);

            airportFrame.Content = airportGrid;
            formLayout.Children.Add(airportFrame);

            // Save
            var saveButton = new Button
            {
                TextColor = Color.White,
                HeightRequest = 40,
                Margin = new Thickness(-14, 0, -20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Style = GetStaticResource<Style>("BaseButtonsStyle")
            };
            saveButton.SetDynamicResource(Button.TextProperty, "Save");
            saveButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            saveButton.SetBinding(Button.CommandProperty, "SaveAirportCommand");
            formLayout.Children.Add(saveButton);

            mainGrid.Children.Add(formLayout);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(navigationBar, 2);
            mainGrid.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = GetStaticResource<Style>("activityIndicator")
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            Grid.SetRowSpan(progressIndicator, 2);
            mainGrid.Children.Add(progressIndicator);

            var statusPageView = new SeafarerStatusPageView
            {
                AutomationId = "StatusIndicator",
                Style = GetStaticResource<Style>("activityIndicator")
            };
            statusPageView.SetBinding(VisualElement.IsVisibleProperty, "StatusVisibility", BindingMode.TwoWay);
            Grid.SetRowSpan(statusPageView, 2);
            mainGrid.Children.Add(statusPageView);

            var guidancePopUpView = new CustomCMSGuidancePopUpView();
            Grid.SetRowSpan(guidancePopUpView, 2);
            guidancePopUpView.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            mainGrid.Children.Add(guidancePopUpView);

            Content = mainGrid;
        }

        /// <summary>
        /// Looks in the page's resources first, then in the application's. An OnPlatform&lt;T&gt;
        /// entry is converted to the current platform's value. A missing application key throws
        /// KeyNotFoundException, and a value of the wrong type throws InvalidCastException.
        /// </summary>
        private T GetStaticResource<T>(string key)
        {
            object value;
            if (Resources == null || !Resources.TryGetValue(key, out value))
            {
                value = Application.Current.Resources[key];
            }

            var platformValue = value as OnPlatform<T>;
            if (platformValue != null)
            {
                return platformValue;
            }
            return (T)value;
        }

        /// <summary>
        /// Tapping anywhere inside the bordered frame focuses the control, so the whole frame works
        /// as the touch target.
        /// </summary>
        private void OnCountryFrameTapped(object sender, EventArgs e) => countryPicker.Focus();

        private void OnAirportFrameTapped(object sender, EventArgs e) => airportPicker.Focus();

        //Validation For AirPort
        async void airportPicker_Unfocused(object sender, FocusEventArgs e)
        {
            // Nothing is validated while either control's text is null or empty, so clearing the
            // airport box leaves the selection as it is.
            if (!string.IsNullOrEmpty(airportPicker.Text) && !string.IsNullOrEmpty(countryPicker.Text))
            {
                if (vm.GetViewModelBody != null)
                {
                    // SelectedAirport and its AirportDisplayName must be non-null, or ToLower
                    // throws. A lookup runs only when the text differs from the current selection
                    // ignoring case: "ABC" against "abc" counts as unchanged.
                    if (vm.GetViewModelBody.SelectedAirport.AirportDisplayName.ToLower() != airportPicker.Text.ToLower() && AirportDetails != null)
                    {
                        // Find returns the first match, so duplicate display names resolve to the
                        // earliest entry in the list.
                        var selectedItem = AirportDetails.Find(p => p.AirportDisplayName.ToLower() == airportPicker.Text.ToLower());
                        // A match that has no AirportCode is treated as not found. The alert is
                        // shown, the text is cleared, and the selection is reset to an empty
                        // Airports.
                        if (selectedItem == null || selectedItem.AirportCode == null)
                        {
                            vm.Pageservice.DisplayAlert("error", "Selected airport does not exist", "ok");
                            airportPicker.Text = string.Empty;
                            vm.GetViewModelBody.SelectedAirport = new Airports();
                        }
                        else
                        {
                            vm.GetViewModelBody.SelectedAirport = selectedItem;
                        }
                    }
                }
                else if (vm.ViewModelHeader != null)
                {
                    // Applies the same rules as the body branch to the header object, which is
                    // used only when no body exists.
                    if (vm.ViewModelHeader.SelectedAirport.AirportDisplayName.ToLower() != airportPicker.Text.ToLower() && AirportDetails != null)
                    {
                        var selectedItem = AirportDetails.Find(p => p.AirportDisplayName.ToLower() == airportPicker.Text.ToLower());
                        if (selectedItem == null || selectedItem.AirportCode == null)
                        {
                            vm.Pageservice.DisplayAlert("error", "Selected airport does not exist", "ok");
                            airportPicker.Text = string.Empty;
                            vm.ViewModelHeader.SelectedAirport = new Airports();
                        }
                        else
                        {
                            vm.ViewModelHeader.SelectedAirport = selectedItem;
                        }
                    }
                }
            }
        }

        //This will called when an airport is selected from the Dropdown
        private void airportPicker_SuggestionItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            if (vm.GetViewModelBody != null)
            {
                // Unlike the unfocus handler, this lookup runs only when the text equals the
                // current selection's display name, ignoring case.
                if (vm.GetViewModelBody.SelectedAirport.AirportDisplayName.ToLower() == airportPicker.Text.ToLower() && AirportDetails != null)
                {
                    var selectedItem = AirportDetails.Find(p => p.AirportDisplayName.ToLower() == airportPicker.Text.ToLower());
                    if (selectedItem == null || selectedItem.AirportCode == null)
                    {
                        vm.Pageservice.DisplayAlert("error", "Selected airport does not exist", "ok");
                        airportPicker.Text = string.Empty;
                        vm.GetViewModelBody.SelectedAirport = new Airports();
                    }
                    else
                    {
                        vm.GetViewModelBody.SelectedAirport = selectedItem;
                    }
                }
            }
            else if (vm.ViewModelHeader != null)
            {
                if (vm.ViewModelHeader.SelectedAirport.AirportDisplayName.ToLower() == airportPicker.Text.ToLower() && AirportDetails != null)
                {
                    var selectedItem = AirportDetails.Find(p => p.AirportDisplayName.ToLower() == airportPicker.Text.ToLower());
                    if (selectedItem == null || selectedItem.AirportCode == null)
                    {
                        vm.Pageservice.DisplayAlert("error", "Selected airport does not exist", "ok");
                        airportPicker.Text = string.Empty;
                        vm.ViewModelHeader.SelectedAirport = new Airports();
                    }
                    else
                    {
                        vm.ViewModelHeader.SelectedAirport = selectedItem;
                    }
                }
            }

        }
    }
}
