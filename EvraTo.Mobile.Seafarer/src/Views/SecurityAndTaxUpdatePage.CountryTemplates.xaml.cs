using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.EventsArgs;
using EvraTo.Mobile.Seafarer.ExtensionMethods;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Utils;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    /// <summary>
    /// This is the page that you have to fill in Social Security and Tax info.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurityAndTaxUpdatePage : BaseViewMasterDetail
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityAndTaxUpdatePage"/> class.
        /// </summary>
        public SecurityAndTaxUpdatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the item template for the social security country suggestions.
        /// </summary>
        private static DataTemplate CreateSecurityCountryTemplate()
        {
            // The factory runs once per realized cell, so each suggestion row gets its own Label
            // and bindings; sharing one view across rows would not work.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(5),
                    VerticalOptions = LayoutOptions.Center
                };
                // Dynamic resources follow later changes to the resource dictionaries; the
                // explicit TextColor still overrides any color the style sets.
                label.SetDynamicResource(VisualElement.StyleProperty, "InterSemiBoldBaseFontLabel");
                // Binds by name to each suggestion item's Description; a mismatched item type
                // shows an empty row rather than failing.
                label.SetBinding(Label.TextProperty, "Description");
                label.SetDynamicResource(Label.TextColorProperty, "MarineBlack");

                return new ViewCell { View = label };
            });
        }

        /// <summary>
        /// Builds the item template for the tax country suggestions.
        /// </summary>
        private static DataTemplate CreateTaxCountryTemplate()
        {
            return new DataTemplate(() =>
            {
                // Unlike the security template, no style resource is applied; bold comes from
                // FontAttributes directly.
                var label = new Label
                {
                    Margin = new Thickness(5),
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold
                };
                label.SetBinding(Label.TextProperty, "Description");
                label.SetDynamicResource(Label.TextColorProperty, "MarineBlack");

                return new ViewCell { View = label };
            });
        }
    }
}
