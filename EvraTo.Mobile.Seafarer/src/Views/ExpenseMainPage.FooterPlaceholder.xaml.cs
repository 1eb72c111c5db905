/*
 * Builds two list views in code for the expense page: a hidden "that's all" footer and a tappable
 * header label bound to its templated parent. Styles and colors are looked up in the page's
 * resources first, then in the application's.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.DataTemplate_Selector;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.ViewModels;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Uses the page dictionary when it has the key; otherwise it indexes the application
        /// dictionary, which throws if the key is missing there too.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private View CreateListFooterView()
        {
            // The footer starts hidden, and nothing here makes it visible.
            var footerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };

            var footerLabel = new Label
            {
                Style = (Style)FindTemplateResource("InterSemiBoldBaseFontLabel"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center
            };
            // The dynamic resource keeps the text in step if the "ThatsAll" entry is replaced
            // later.
            footerLabel.SetDynamicResource(Label.TextProperty, "ThatsAll");
            footerLabel.TextColor = (Color)FindTemplateResource("DarkGreen");

            footerLayout.Children.Add(footerLabel);
            return footerLayout;
        }

        private View CreateToggleHeaderView()
        {
            var headerLabel = new Label
            {
                FontSize = 20,
                Style = (Style)FindTemplateResource("labelHeaderDarkGreenSize18")
            };
            // This binding resolves only inside a ControlTemplate, taking text from the templated
            // parent's Placeholder property.
            headerLabel.SetBinding(Label.TextProperty, new Binding("Placeholder", source: RelativeBindingSource.TemplatedParent));
            headerLabel.TextColor = (Color)FindTemplateResource("teal");
            headerLabel.VerticalOptions = LayoutOptions.Center;

            var toggleTap = new TapGestureRecognizer();
            // A tap on the label runs the templated parent's ToggleCommand.
            toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ToggleCommand", source: RelativeBindingSource.TemplatedParent));
            headerLabel.GestureRecognizers.Add(toggleTap);

            return headerLabel;
        }
    }
}
