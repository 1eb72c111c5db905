/*
 * Builds the list-row template for the expense page in code. The template's factory produces a
 * padded stack that holds a three-column grid and a divider. Each control binds to a property of
 * the row's item, so that item supplies the status, description, category, amount, date,
 * attachment flag and edit command. Styles, colors and the status converter come from
 * FindResource, which checks the page's own dictionary before the application-wide one.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Template for one row of the expense list.
        /// </summary>
        private DataTemplate CreateExpenseItemTemplate()
        {
            // The lambda runs once for every cell the list creates, so each row gets its own
            // control tree rather than sharing controls between rows.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var container = new StackLayout
                {
                    Padding = new Thickness(35, 0, 12, 0)
                };

                var tapGesture = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                // With no explicit source, both bindings resolve against the cell's binding
                // context, which is the row's item. The command must therefore exist on the item
                // itself, and the "." path passes that same item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateEditExpenseCommand"));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                container.GestureRecognizers.Add(tapGesture);

                // Star widths split the space left after padding in a 10:50:40 ratio. For example,
                // a 347-unit-wide row minus 35 + 12 padding leaves 300, giving columns of 30, 150
                // and 120. The two Auto rows size to their tallest content.
                var rowGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // status badge
                var statusGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.End
                };

                // The ellipse and the label below share this one-cell grid, so the status text is
                // drawn centred on top of a colored circle.
                var statusEllipse = new Ellipse
                {
                    HeightRequest = 25,
                    StrokeThickness = 0,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25
                };
                // The fill comes from passing StatusCode through the converter resource, while the
                // label shows the same StatusCode as text.
                statusEllipse.SetBinding(Shape.FillProperty, new Binding("StatusCode", converter: (IValueConverter)FindResource("expenseStatusToColorConverter")));
                statusGrid.Children.Add(statusEllipse);

                var statusLabel = new Label
                {
                    Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                };
                statusLabel.SetBinding(Label.TextProperty, new Binding("StatusCode"));
                statusGrid.Children.Add(statusLabel);

                // With no row or column set, the badge takes the default cell, column 0 of row 0.
                rowGrid.Children.Add(statusGrid);

                // description
                var descriptionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Opacity = 1,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize16SemiBold")
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Discription"));
                descriptionLabel.TextColor = (Color)FindResource("MarineBlack");
                descriptionLabel.VerticalOptions = LayoutOptions.Center;
                // The description sits in the middle column of the first row, and the date goes
                // beneath it in the second row.
                Grid.SetColumn(descriptionLabel, 1);
                rowGrid.Children.Add(descriptionLabel);

                // category
                var categoryButton = new Button
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize14SemiBold")
                };
                // The dotted path reads Name from the item's Category object, not from the item
                // directly.
                categoryButton.SetBinding(Button.TextProperty, new Binding("Category.Name"));
                categoryButton.TextColor = Color.White;
                categoryButton.BackgroundColor = Color.FromHex("#3792E0");
                categoryButton.VerticalOptions = LayoutOptions.Start;
                categoryButton.HeightRequest = 23;
                Grid.SetColumn(categoryButton, 2);
                // Horizontal padding is added only when running on iOS; other platforms keep the
                // button's default padding.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    categoryButton.Padding = new Thickness(5, 0, 5, 0);
                }
                rowGrid.Children.Add(categoryButton);

                // amount
                var amountLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Opacity = 1,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize14SemiBold")
                };
                amountLabel.SetBinding(Label.TextProperty, new Binding("AmountText"));
                amountLabel.TextColor = (Color)FindResource("MarineBlack");
                amountLabel.VerticalOptions = LayoutOptions.Center;
                // The amount takes the right column of the second row, directly under the category
                // button.
                Grid.SetColumn(amountLabel, 2);
                Grid.SetRow(amountLabel, 1);
                rowGrid.Children.Add(amountLabel);

                // date
                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Opacity = 1,
                    TextColor = (Color)FindResource("MarineBlack"),
                    Style = (Style)FindResource("labelHeaderDarkGreenSize14")
                };
                // The format shows a two-digit day, an abbreviated month name and a four-digit
                // year. The month name follows the current culture.
                dateLabel.SetBinding(Label.TextProperty, new Binding("ExpenseDate", stringFormat: "{0:dd MMM yyyy}"));
                dateLabel.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(dateLabel, 1);
                Grid.SetColumn(dateLabel, 1);
                rowGrid.Children.Add(dateLabel);

                // attachment icon
                var attachmentLayout = new StackLayout
                {
                    IsVisible = false,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(attachmentLayout, 2);
                Grid.SetColumn(attachmentLayout, 2);

                var attachmentLabel = new Label
                {
                    FontSize = 20
                };
                // Only the label's visibility depends on the item; its text is a fixed glyph drawn
                // with the font set by the style resource.
                attachmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAttachment"));
                attachmentLabel.Style = (Style)FindResource("solidFontAwesomeStyle");
                attachmentLabel.Text = "\uF0C6";
                attachmentLabel.TextColor = Color.FromHex("#00A8F3");
                attachmentLabel.VerticalOptions = LayoutOptions.Center;
                attachmentLayout.Children.Add(attachmentLabel);

                rowGrid.Children.Add(attachmentLayout);
                container.Children.Add(rowGrid);

                var divider = new BoxView
                {
                    Margin = new Thickness(0, 5, 0, 5),
                    Style = (Style)FindResource("DividerBoxviewDarkStyle")
                };
                container.Children.Add(divider);

                cell.View = container;
                return cell;
            });
        }

        /// <summary>
        /// Looks up a resource by key, first in this page's Resources and then in the application's
        /// Resources. A key defined on the page therefore takes precedence over an application key
        /// with the same name.
        /// </summary>
        private object FindResource(string key)
        {
            // The null check lets the lookup fall through to the application dictionary when the
            // page has no dictionary at all.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
