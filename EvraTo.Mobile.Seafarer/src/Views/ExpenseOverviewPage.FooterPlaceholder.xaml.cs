/*
 * Builds, in code, the expense overview page's list footer and picker placeholder templates,
 * reading colours and styles through FindStaticResource, which tries the page's own resources
 * before the application's. The lookups run inside each template factory, so they repeat for every
 * view created from a template.
 */
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseOverviewPage : BaseViewMasterDetail
    {
        private DataTemplate CreateListFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                // The footer starts hidden and shows only once something sets IsVisible to true.
                var footer = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false
                };

                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The dynamic resource follows runtime changes to the "ThatsAll" entry, whereas
                // the colour below is read once per instance.
                label.SetDynamicResource(Label.TextProperty, "ThatsAll");
                label.TextColor = (Color)FindStaticResource("DarkGreen");

                footer.Children.Add(label);
                return footer;
            });
        }

        private DataTemplate CreatePickerPlaceholderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20
                };
                // Values set directly on the label, the bold 20-point font and the colour below,
                // override the same properties in this style.
                label.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18");
                label.SetBinding(Label.TextProperty, new TemplateBinding("Placeholder"));
                label.TextColor = (Color)FindStaticResource("DarkGreen");
                label.VerticalOptions = LayoutOptions.Center;

                var tapGesture = new TapGestureRecognizer();
                // TemplateBinding reads Placeholder and ToggleCommand from the templated parent.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
                label.GestureRecognizers.Add(tapGesture);

                return label;
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // A key missing from both dictionaries makes this indexer throw.
            return Xamarin.Forms.Application.Current.Resources[key];
        }
    }
}
