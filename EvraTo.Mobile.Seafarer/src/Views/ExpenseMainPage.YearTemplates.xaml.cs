/*
 * Builds two header DataTemplates for ExpenseMainPage: a tappable label whose text and tap command
 * come from TemplateBinding on DisplayString and ToggleCommand, and a centered teal label showing
 * the SelectYear resource text. Both look up their styles and colors through FindStaticResource.
 */
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.DataTemplate_Selector;
using EvraTo.Mobile.Seafarer.Resources;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        private DataTemplate CreateToggleHeaderTemplate()
        {
            // The factory lambda runs for each header it builds, so each one gets its own label
            // and tap recognizer.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    FontSize = 20,
                    Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18")
                };
                headerLabel.SetBinding(Label.TextProperty, new TemplateBinding("DisplayString"));
                headerLabel.TextColor = (Color)FindStaticResource("VeryDarkGreen");

                var toggleTap = new TapGestureRecognizer();
                // A tap runs whatever ToggleCommand the templated parent exposes.
                toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("ToggleCommand"));
                headerLabel.GestureRecognizers.Add(toggleTap);
                return headerLabel;
            });
        }

        private DataTemplate CreateSelectYearHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var yearLabel = new Label
                {
                    BackgroundColor = (Color)FindStaticResource("teal"),
                    Style = (Style)FindStaticResource("InterSemiBoldBaseFontLabel"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // This is a dynamic resource link, so the text follows later changes to the
                // SelectYear entry.
                yearLabel.SetDynamicResource(Label.TextProperty, "SelectYear");
                yearLabel.TextColor = Color.White;
                yearLabel.VerticalTextAlignment = TextAlignment.Center;
                return yearLabel;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked before application resources, so a page entry wins over
            // an application entry with the same key; null means neither has it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
