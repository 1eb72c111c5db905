/*
 * Builds a date label template whose colors and style are looked up by walking this page's element
 * tree upward, then falling back to application resources.
 */
using Telerik.XamarinForms.Input;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AddExpense : BaseViewMasterDetail
    {
        private DataTemplate CreateDateLabelTemplate()
        {
            // The factory runs for each created label, so the resource lookups repeat for every
            // instance.
            return new DataTemplate(() =>
            {
                var dateLabel = new Label
                {
                    BackgroundColor = (Color)FindStaticResource("teal"),
                    Style = (Style)FindStaticResource("InterSemiBoldBaseFontLabel"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // TemplateBinding reads Date from the templated parent, formatted as a two-digit
                // day, abbreviated month and two-digit year.
                dateLabel.SetBinding(Label.TextProperty, new TemplateBinding("Date", stringFormat: "{0:dd MMM yy}"));
                return dateLabel;
            });
        }

        private object FindStaticResource(string key)
        {
            Element element = this;
            while (element != null)
            {
                // The nearest element holding the key wins, so a page-level entry overrides a
                // same-named entry on a parent or the application.
                if (element is VisualElement visualElement
                    && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                element = element.Parent;
            }

            if (Application.Current != null
                && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // Reached only when no scope holds the key.
            return null;
        }
    }
}
