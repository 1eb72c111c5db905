/*
 * Builds the cell templates for the page's grouped list: a blank cell template and a group header
 * template whose labels bind to properties of each group's binding context. The header's styles
 * and colors come from FindResource, which checks the page's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PrepaidPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Produces a ViewCell with no content, so rows rendered from it show nothing.
        /// </summary>
        private DataTemplate CreateEmptyCellTemplate()
        {
            return new DataTemplate(() => new ViewCell());
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once for each header cell it creates, so the resource lookups below
            // repeat for every header.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0),
                    Padding = new Thickness(5, 0, 0, 0)
                };

                var headerLabel = new Label
                {
                    Margin = new Thickness(15, 10, 0, 0),
                    FontSize = 20,
                    Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack"),
                    VerticalOptions = LayoutOptions.Start
                };
                headerLabel.SetBinding(Label.TextProperty, "GroupHeader");
                layout.Children.Add(headerLabel);

                var noDataLabel = new Label
                {
                    Margin = new Thickness(15, 0, 0, 0),
                    FontSize = 15,
                    Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                noDataLabel.SetBinding(Label.TextProperty, "NoDataMessage");
                // The message label shows only when ShowNoDataMessage is true, while the header
                // text above shows either way.
                noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowNoDataMessage");
                layout.Children.Add(noDataLabel);

                return new ViewCell { View = layout };
            });
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the application dictionary; if neither dictionary holds the key it
            // returns null, which the Color casts above cannot unbox.
            return Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue)
                ? appValue
                : null;
        }
    }
}
