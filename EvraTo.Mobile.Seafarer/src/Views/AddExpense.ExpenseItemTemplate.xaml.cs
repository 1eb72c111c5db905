/*
 * Builds in code the list cell that shows one expense item as a card, and looks up styles, colors
 * and a converter by key through GetResource. The cell binds to properties of each row's item:
 * HasAttachment, StatusCode, Discription, ExpenseDate, IsEnable, Category.Name and AmountText. Its
 * delete action binds instead to a command on the page's own binding context. The labels share a
 * three-column, three-row grid inside a rounded card.
 */
using Telerik.XamarinForms.DataControls.ListView;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AddExpense : BaseViewMasterDetail
    {
        /// <summary>
        /// Looks the key up in the page's own resources first, then in the application resources,
        /// so a page-level entry overrides an application entry with the same key.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                // The cast is unchecked against T, so a resource stored under the key with a
                // different type throws InvalidCastException instead of falling through to the
                // application lookup.
                return (T)value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            // A key found in neither dictionary yields default(T), which is null for Style and
            // IValueConverter, so a missing style or converter just leaves that setting unset.
            return default(T);
        }

        /// <summary>
        /// Returns a ListViewTemplateCell typed as object. Every binding path here is relative to
        /// the row item, except the delete command, which has an explicit source.
        /// </summary>
        private object LoadExpenseItemTemplate()
        {
            var cell = new ListViewTemplateCell();

            var cellLayout = new StackLayout
            {
                Spacing = 0
            };

            // The card style comes from the "ShadowFrameStyle" resource. Margin, corner radius,
            // padding and the white background are also set directly on the card.
            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(5),
                CornerRadius = new CornerRadius(5),
                Padding = new Thickness(10),
                Style = GetResource<Style>("ShadowFrameStyle"),
                BackgroundColor = Color.White
            };

            var cardGrid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            // Star widths split the space left after column spacing in the ratio 10:50:40. For
            // example, 300 units of width gives about 30, 150 and 120.
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            // The first row sizes to its content, so a two-line description can make it taller.
            // The date row and the amount/actions row are fixed at 25 units each.
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });

            // Attachment marker and status badge
            var statusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var attachmentLabel = new Label
            {
                FontSize = 20
            };
            // The attachment mark is shown only while the item's HasAttachment value is true.
            attachmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAttachment"));
            attachmentLabel.Style = GetResource<Style>("solidFontAwesomeStyle");
            attachmentLabel.Text = "\uF0C6";
            attachmentLabel.TextColor = GetResource<Color>("MarineBlack");
            attachmentLabel.VerticalOptions = LayoutOptions.Center;
            statusLayout.Children.Add(attachmentLabel);

            var statusGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End
            };

            var statusEllipse = new Ellipse();
            // The circle's fill comes from StatusCode through the "expenseStatusToColorConverter"
            // resource. The label below shows the same StatusCode value as text, layered over the
            // circle in the same single-cell grid.
            statusEllipse.SetBinding(Shape.FillProperty, new Binding("StatusCode", converter: GetResource<IValueConverter>("expenseStatusToColorConverter")));
            statusEllipse.HeightRequest = 25;
            statusEllipse.StrokeThickness = 0;
            statusEllipse.VerticalOptions = LayoutOptions.Center;
            statusEllipse.WidthRequest = 25;
            statusGrid.Children.Add(statusEllipse);

            var statusLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("StatusCode"));
            statusLabel.Style = GetResource<Style>("InterSemiBoldBaseFontLabel");
            statusLabel.TextColor = GetResource<Color>("MarineBlack");
            statusLabel.VerticalOptions = LayoutOptions.Center;
            statusGrid.Children.Add(statusLabel);

            statusLayout.Children.Add(statusGrid);
            // No row or column is set on this layout, so it sits in row 0, column 0 by default. It
            // uses EndAndExpand to push itself to the right edge of that narrow column.
            cardGrid.Children.Add(statusLayout);

            // Description
            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                Opacity = 1
            };
            descriptionLabel.Style = GetResource<Style>("labelHeaderDarkGreenSize14");
            // Two lines at most are shown; longer text is cut at the end.
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Discription"));
            descriptionLabel.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(descriptionLabel, 0);
            Grid.SetColumn(descriptionLabel, 1);
            descriptionLabel.TextColor = GetResource<Color>("MarineBlack");
            cardGrid.Children.Add(descriptionLabel);

            // Expense date
            var dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Opacity = 1
            };
            dateLabel.Style = GetResource<Style>("labelHeaderDarkGreenSize14");
            // The date is formatted with the current culture as a two-digit day, an abbreviated
            // month name and a four-digit year.
            dateLabel.SetBinding(Label.TextProperty, new Binding("ExpenseDate", stringFormat: "{0:dd MMM yyyy}"));
            dateLabel.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 1);
            dateLabel.TextColor = GetResource<Color>("MarineBlack");
            cardGrid.Children.Add(dateLabel);

            // Edit and delete actions
            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.End
            };
            // The edit and delete marks sit in the wide right column, on the bottom row beside the
            // amount.
            Grid.SetColumn(actionsLayout, 2);
            Grid.SetRow(actionsLayout, 2);

            var editLabel = new Label
            {
                Margin = new Thickness(0, 0, 20, 0),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Start
            };
            // Both action marks bind IsVisible to IsEnable, so they appear and disappear together.
            // Only the delete mark gets a tap recognizer.
            editLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnable"));
            editLabel.Style = GetResource<Style>("solidFontAwesomeStyle");
            editLabel.Text = "\uF044";
            editLabel.TextColor = GetResource<Color>("teal");
            editLabel.VerticalOptions = LayoutOptions.Center;
            actionsLayout.Children.Add(editLabel);

            var deleteLabel = new Label
            {
                Margin = new Thickness(4),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Start
            };
            deleteLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnable"));
            deleteLabel.Style = GetResource<Style>("solidFontAwesomeStyle");
            deleteLabel.Text = "\uF2ED";
            deleteLabel.TextColor = GetResource<Color>("teal");
            deleteLabel.VerticalOptions = LayoutOptions.Center;

            var deleteTap = new TapGestureRecognizer();
            // The command is read from the binding context of the element named "AddExpenseName",
            // not from the row item. That element is looked up once, when this method runs, so it
            // must already be in the page's name scope.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteExpenseItemCommand", source: this.FindByName<object>("AddExpenseName")));
            // The path "." passes the row's own item as the command parameter, so the command
            // knows which expense to delete.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteLabel.GestureRecognizers.Add(deleteTap);
            actionsLayout.Children.Add(deleteLabel);

            cardGrid.Children.Add(actionsLayout);

            // Category
            var categoryLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.TailTruncation,
                Opacity = 1
            };
            categoryLabel.Style = GetResource<Style>("labelHeaderDarkGreenSize16SemiBold");
            // The path goes through Category, so the label's text stays empty while an item's
            // Category is null.
            categoryLabel.SetBinding(Label.TextProperty, new Binding("Category.Name"));
            categoryLabel.BackgroundColor = Color.Blue;
            categoryLabel.TextColor = Color.White;
            categoryLabel.Padding = new Thickness(8, 2, 8, 2);
            categoryLabel.VerticalOptions = LayoutOptions.Center;
            // No row is set, so the category badge shares row 0 with the description and the
            // status.
            Grid.SetColumn(categoryLabel, 2);
            cardGrid.Children.Add(categoryLabel);

            // Amount
            var amountLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 1
            };
            amountLabel.Style = GetResource<Style>("labelHeaderDarkGreenSize14SemiBold");
            amountLabel.SetBinding(Label.TextProperty, new Binding("AmountText"));
            amountLabel.TextColor = GetResource<Color>("MarineBlack");
            amountLabel.VerticalOptions = LayoutOptions.Start;
            // The amount takes the bottom row of the middle column, under the date. It is
            // top-aligned within that fixed 25-unit row.
            Grid.SetRow(amountLabel, 2);
            Grid.SetColumn(amountLabel, 1);
            cardGrid.Children.Add(amountLabel);

            // The grid becomes the card's content, and the card is wrapped in a zero-spacing stack
            // layout that becomes the cell's view.
            card.Content = cardGrid;
            cellLayout.Children.Add(card);
            cell.View = cellLayout;
            return cell;
        }
    }
}
