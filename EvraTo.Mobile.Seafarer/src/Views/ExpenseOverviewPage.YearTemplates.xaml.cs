/*
 * Builds the two templates for a year picker: a tappable label showing the picked value and a
 * header label above the picker. Both templates take their styles and colours from resources found
 * by key, looking in the page first and then in the application.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseOverviewPage : BaseViewMasterDetail
    {
        // Shows the picked value; tapping it opens or closes the picker.
        private DataTemplate CreateYearDisplayTemplate()
        {
            // The factory runs each time the template is used, so every instance gets its own
            // label and tap gesture.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    Style = (Style)this.LookupResource("labelHeaderDarkGreenSize18")
                };
                // TemplatedParent makes the text come from the control that hosts this template,
                // not from the page's BindingContext.
                label.SetBinding(Label.TextProperty, new Binding("DisplayString", source: RelativeBindingSource.TemplatedParent));
                // This explicit colour overrides any text colour the style sets.
                label.TextColor = (Color)this.LookupResource("VeryDarkGreen");

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleCommand", source: RelativeBindingSource.TemplatedParent));
                label.GestureRecognizers.Add(tapGesture);
                return label;
            });
        }

        // Header shown on top of the year picker.
        private DataTemplate CreateYearHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    BackgroundColor = (Color)this.LookupResource("teal"),
                    FontAttributes = FontAttributes.Bold,
                    Style = (Style)this.LookupResource("InterMediumBaseFontLabel"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // A dynamic resource makes the text update if the value under "SelectYear" is
                // replaced.
                label.SetDynamicResource(Label.TextProperty, "SelectYear");
                label.TextColor = Color.White;
                label.VerticalTextAlignment = TextAlignment.Center;
                return label;
            });
        }

        /// <summary>
        /// A key in the page's resources shadows the same key in the application's resources; null
        /// is returned when neither has it.
        /// </summary>
        private object LookupResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
