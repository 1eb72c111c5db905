using System.Net.Http;
using Newtonsoft.Json;
using Telerik.XamarinForms.InputControls;
using Telerik.XamarinForms.PdfViewer;
using EvraTo.Mobile.Seafarer.Common.Enum;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Resources;
using EvraTo.Mobile.Seafarer.ViewModels.Expenses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        private sealed partial class ExpenseGroupTemplate
        {
            internal ExpenseMainPage root;

            /// <summary>
            /// Page resources win over application resources with the same key. A key found in
            /// neither dictionary makes the application indexer throw KeyNotFoundException, so a
            /// misspelt key fails when the template is built, not silently.
            /// </summary>
            private object FindResource(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Builds one card for an expense claim group. Inside this template the BindingContext
            /// is the group item, so plain paths bind to the group. Page-level commands need an
            /// ancestor lookup instead.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(15, 5)
                };
                // Each cast throws if the resource under that key is of a different type.
                card.Style = (Style)FindResource("ShadowFrameStyle");

                var cardGrid = new Grid
                {
                    Margin = new Thickness(0)
                };
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var detailsRow = new RowDefinition();
                // The second row's height comes from the item rather than from its content. The
                // expanded details show only as far as ExpenseHeaderHeight allows.
                detailsRow.SetBinding(RowDefinition.HeightProperty, "ExpenseHeaderHeight");
                cardGrid.RowDefinitions.Add(detailsRow);

                // Star widths split the header 10:60:30. For example, 300 units of width give
                // columns of 30, 180 and 90 units.
                var headerGrid = new Grid
                {
                    Padding = new Thickness(5, 10, 10, 10),
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };
                var headerTap = new TapGestureRecognizer();
                // This path is read from the group item, not the page, so it works only if each
                // item exposes NavigateAddExpenseCommand. The tap covers the whole header,
                // including the badge, text and icons.
                headerTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateAddExpenseCommand");
                headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                headerTap.NumberOfTapsRequired = 1;
                headerGrid.GestureRecognizers.Add(headerTap);

                // Status badge
                var statusLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(10, 6, 0, 0)
                };
                // The badge spans all three header rows, so it stays at the top left beside the
                // description, vessel and amount lines.
                Grid.SetRowSpan(statusLayout, 3);

                var statusGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };

                // The circle and the label share one grid cell, so the status code is drawn
                // centred on top of a 25 by 25 coloured disc. The fill colour comes from
                // converting the same StatusCode.
                var statusEllipse = new Xamarin.Forms.Shapes.Ellipse();
                statusEllipse.SetBinding(Xamarin.Forms.Shapes.Shape.FillProperty,
                    new Binding("StatusCode", converter: (IValueConverter)FindResource("expenseStatusToColorConverter")));
                statusEllipse.HeightRequest = 25;
                statusEllipse.StrokeThickness = 0;
                statusEllipse.VerticalOptions = LayoutOptions.Center;
                statusEllipse.WidthRequest = 25;
                statusGrid.Children.Add(statusEllipse);

                var statusLabel = new Label();
                statusLabel.Style = (Style)FindResource("InterSemiBoldBaseFontLabel");
                statusLabel.FontSize = 14;
                statusLabel.HorizontalOptions = LayoutOptions.Center;
                statusLabel.SetBinding(Label.TextProperty, "StatusCode");
                statusLabel.TextColor = Color.White;
                statusLabel.VerticalOptions = LayoutOptions.Center;
                statusGrid.Children.Add(statusLabel);

                statusLayout.Children.Add(statusGrid);
                headerGrid.Children.Add(statusLayout);

                // Description
                var descriptionLayout = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(descriptionLayout, 1);

                var descriptionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Opacity = 1
                };
                descriptionLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize18");
                descriptionLabel.SetBinding(Label.TextProperty, "DiscriptionCount");
                descriptionLabel.TextColor = (Color)FindResource("MarineBlack");
                descriptionLabel.VerticalOptions = LayoutOptions.Center;
                descriptionLabel.Padding = new Thickness(0, 0, 7, 0);
                descriptionLabel.MaxLines = 1;
                descriptionLayout.Children.Add(descriptionLabel);
                headerGrid.Children.Add(descriptionLayout);

                // Expand / collapse arrow
                var expandLayout = new StackLayout
                {
                    WidthRequest = 35,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(expandLayout, 2);
                var expandTap = new TapGestureRecognizer();
                // The item's context does not hold the page commands, so this binding climbs to
                // the enclosing ContentPage and uses its BindingContext. If the template is hosted
                // outside a ContentPage, the command stays null and tapping does nothing.
                expandTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ExpandActiveExpenseCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // Passing "." hands the group item itself to the command, so the page knows which
                // card to expand.
                expandTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                expandLayout.GestureRecognizers.Add(expandTap);

                var expandLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Opacity = 1
                };
                expandLabel.FontFamily = (string)FindResource("FontAwesomeSolidFontFamily");
                expandLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize14");
                expandLabel.Text = "\uF078";
                expandLabel.TextColor = (Color)FindResource("MarineBlack");
                expandLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                // When the item's IsExpanded matches, the arrow glyph is swapped. Otherwise the
                // text set above remains.
                var expandedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsExpanded"),
                    Value = "true"
                };
                expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
                expandLabel.Triggers.Add(expandedTrigger);
                expandLayout.Children.Add(expandLabel);
                headerGrid.Children.Add(expandLayout);

                // Vessel name
                var vesselLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Opacity = 1
                };
                vesselLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize16");
                vesselLabel.SetBinding(Label.TextProperty, "VesselName");
                vesselLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                vesselLabel.TextColor = (Color)FindResource("MarineBlack");
                Grid.SetRow(vesselLabel, 1);
                Grid.SetColumn(vesselLabel, 1);
                headerGrid.Children.Add(vesselLabel);

                // Total and submission date
                var amountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Spans columns 1 and 2, so the submission date sits at the far right under the
                // arrow. The action icons placed later in row 2, column 2 share that area.
                Grid.SetColumnSpan(amountLayout, 2);
                Grid.SetRow(amountLayout, 2);
                Grid.SetColumn(amountLayout, 1);

                var totalLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Opacity = 1
                };
                totalLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize14");
                // Shows the bound text after a fixed prefix. For example, "120.00" is shown as
                // "Total 120.00".
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAmountText", stringFormat: "Total {0}"));
                totalLabel.TextColor = (Color)FindResource("MarineBlack");
                totalLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                amountLayout.Children.Add(totalLabel);

                var submittedLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Opacity = 1
                };
                submittedLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize16");
                // SubmittedOn is formatted as a two-digit day, a short month name and a four-digit
                // year.
                submittedLabel.SetBinding(Label.TextProperty, new Binding("SubmittedOn", stringFormat: "{0:dd MMM yyyy}"));
                submittedLabel.VerticalOptions = LayoutOptions.Center;
                amountLayout.Children.Add(submittedLabel);
                headerGrid.Children.Add(amountLayout);

                // Edit and delete actions
                var actionLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // This is added after the amount row, so it is drawn above it where they overlap.
                Grid.SetRow(actionLayout, 2);
                Grid.SetColumn(actionLayout, 2);

                var editLabel = new Label
                {
                    Padding = new Thickness(0, 0, 30, 0),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.End
                };
                // Edit and delete are shown or hidden together, following the item's IsEnable
                // flag.
                editLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEnable");
                editLabel.Style = (Style)FindResource("solidFontAwesomeStyle");
                editLabel.Text = "\uF044";
                editLabel.TextColor = Color.FromRgb(0, 168, 243);
                editLabel.VerticalOptions = LayoutOptions.Start;
                actionLayout.Children.Add(editLabel);

                var deleteLabel = new Label
                {
                    Padding = new Thickness(0, 0, 4, 0),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start
                };
                deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEnable");
                deleteLabel.Style = (Style)FindResource("solidFontAwesomeStyle");
                deleteLabel.Text = "\uF2ED";
                deleteLabel.TextColor = Color.FromRgb(0, 168, 243);
                deleteLabel.VerticalOptions = LayoutOptions.Start;
                var deleteTap = new TapGestureRecognizer();
                // Resolved from the page the same way as the expand command, with the tapped group
                // item as the parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.DeleteExpenseCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                deleteLabel.GestureRecognizers.Add(deleteTap);
                actionLayout.Children.Add(deleteLabel);
                // Children added later are drawn on top. Keep this order so the icons stay
                // tappable above the amount row.
                headerGrid.Children.Add(actionLayout);

                var trailingLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(trailingLayout, 2);
                Grid.SetColumn(trailingLayout, 2);
                headerGrid.Children.Add(trailingLayout);

                cardGrid.Children.Add(headerGrid);

                // Expanded details
                var detailsLayout = new StackLayout();
                // The details block and its children follow the same IsExpanded flag, so
                // collapsing hides them all at once.
                detailsLayout.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
                Grid.SetRow(detailsLayout, 1);

                var errorLabel = new Label
                {
                    Padding = new Thickness(5, 10, 10, 10),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IsVisible = false,
                    Opacity = 1
                };
                errorLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize14");
                // If ErrorCount is null or the binding fails, "0" is shown in place of the
                // formatted message.
                errorLabel.SetBinding(Label.TextProperty,
                    new Binding("ErrorCount", stringFormat: "{0} expense claim(s) requires attention")
                    {
                        FallbackValue = "0",
                        TargetNullValue = "0"
                    });
                errorLabel.TextColor = (Color)FindResource("MarineBlack");
                errorLabel.VerticalOptions = LayoutOptions.Center;
                detailsLayout.Children.Add(errorLabel);

                var divider = new BoxView();
                divider.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
                divider.Style = (Style)FindResource("DividerBoxviewDarkStyle");
                Grid.SetRow(divider, 1);
                detailsLayout.Children.Add(divider);

                var expenseList = new ListView();
                // Only Android and iOS get a margin here. Any other platform keeps the ListView
                // default.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        expenseList.Margin = new Thickness(0, 5, 0, 10);
                        break;
                    case Device.iOS:
                        // The negative top margin pulls the list up under the divider on iOS.
                        expenseList.Margin = new Thickness(0, -10, 0, 10);
                        break;
                }
                expenseList.SetBinding(VisualElement.IsVisibleProperty, "IsExpanded");
                expenseList.SetBinding(ListView.ItemsSourceProperty, "Expenses");
                // Rows have a fixed height and the list never shows a scrollbar. The visible space
                // is set by the bound row height above, not by the number of expenses.
                expenseList.RowHeight = 80;
                expenseList.SelectionMode = ListViewSelectionMode.None;
                expenseList.SeparatorVisibility = SeparatorVisibility.None;
                expenseList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                // The page reference is passed on so the nested expense rows resolve resources the
                // same way this card does.
                expenseList.ItemTemplate = new DataTemplate(new ExpenseItemTemplate { root = root }.LoadDataTemplate);
                detailsLayout.Children.Add(expenseList);

                cardGrid.Children.Add(detailsLayout);

                card.Content = cardGrid;
                rootLayout.Children.Add(card);
                // The outer StackLayout holds the card and its horizontal and vertical margin
                // inside the list cell.
                return rootLayout;
            }
        }
    }
}
