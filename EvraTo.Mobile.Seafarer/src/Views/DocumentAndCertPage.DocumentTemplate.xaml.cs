/*
 * Builds in code the ViewCell for each row on the document and certificate page. Each row is a
 * shadowed card with an icon column and a details column, which holds a bound description, a
 * creation date, notes, and Download and View actions. The cell's BindingContext is the row item,
 * so every Binding without a source reads item properties. The four tap recognizers reach the
 * page's view model through DocumentAndCert instead. Styles and colours are read once while the
 * cell is built.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DocumentAndCertPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Each call creates a fresh visual tree, so no views are shared between rows.
        /// </summary>
        private ViewCell LoadDataTemplate()
        {
            // Looks first in the page's own Resources, then in the application dictionary; the
            // application indexer throws KeyNotFoundException if neither holds the key, and the
            // casts that follow throw if the value has another type.
            object Resource(string key) => Resources != null && Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            var cell = new ViewCell();
            var cellLayout = new StackLayout { Spacing = 0d };

            var card = new PancakeView
            {
                Margin = new Thickness(5d, 2d),
                Padding = new Thickness(15d, 10d)
            };
            // Margin and Padding are set as local values, which take precedence over any setters
            // for them in the style.
            card.Style = (Style)Resource("ShadowFrameStyle");

            var cardLayout = new StackLayout { Spacing = 0d };

            var grid = new Grid
            {
                Padding = new Thickness(0d),
                ColumnSpacing = 5d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            // Star widths split the width left after ColumnSpacing 1:9; on a 305-unit grid, 300
            // remains, giving 30 to the icon and 270 to the details.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9d, GridUnitType.Star) });

            var documentIcon = new Label
            {
                AutomationId = "DocumentIcon",
                FontSize = 25d,
                HorizontalOptions = LayoutOptions.Start
            };
            documentIcon.Style = (Style)Resource("solidFontAwesomeStyle");
            // The glyph only renders as an icon because the style supplies the icon font.
            documentIcon.Text = "\uF15B";
            // A dynamic resource re-applies if SecondaryColor changes at runtime, unlike the
            // colours read through Resource, which stay fixed once the cell exists.
            documentIcon.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            documentIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            Grid.SetColumn(documentIcon, 0);
            grid.Children.Add(documentIcon);

            var detailsLayout = new StackLayout { Spacing = 0d };
            Grid.SetColumn(detailsLayout, 1);

            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var descriptionLabel = new Label
            {
                AutomationId = "IssueDate",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            descriptionLabel.Style = (Style)Resource("labelHeaderDarkGreenSize16");
            // Binding failures are logged rather than thrown, so an item without ATS_DESC shows an
            // empty label.
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("ATS_DESC"));
            // The local TextColor overrides any text colour the style sets.
            descriptionLabel.TextColor = (Color)Resource("DarkGreen");
            descriptionLabel.VerticalOptions = LayoutOptions.Center;
            headerLayout.Children.Add(descriptionLabel);

            var createdOnLabel = new Label
            {
                AutomationId = "PlaceIssue",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            createdOnLabel.Style = (Style)Resource("InfoLabelStyle");
            // Renders as two-digit day, abbreviated month name and four-digit year, using the
            // current culture's month names.
            createdOnLabel.SetBinding(Label.TextProperty, new Binding("ATD_CreatedOn", stringFormat: "{0:dd MMM yyyy}"));
            createdOnLabel.TextColor = (Color)Resource("MarineBlack");
            createdOnLabel.VerticalOptions = LayoutOptions.Center;
            headerLayout.Children.Add(createdOnLabel);

            detailsLayout.Children.Add(headerLayout);

            var notesLabel = new Label();
            notesLabel.Style = (Style)Resource("InfoLabelStyle");
            notesLabel.SetBinding(Label.TextProperty, new Binding("ATD_Notes"));
            // The 8-unit top margin separates the notes from the header row.
            notesLabel.Margin = new Thickness(0d, 8d, 0d, 0d);
            detailsLayout.Children.Add(notesLabel);

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 30d
            };

            var downloadIcon = new Label
            {
                AutomationId = "DocumentIcon",
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.Start
            };
            downloadIcon.Style = (Style)Resource("backNavigationFontAwesome");
            downloadIcon.Text = "\uF019";
            downloadIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            var downloadIconTap = new TapGestureRecognizer();
            // The cell's own context is the row item, so the command is read from
            // DocumentAndCert's BindingContext, the view model.
            downloadIconTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DownloadTapCommand", source: DocumentAndCert));
            // The "." path passes the whole row item to the command as its parameter.
            downloadIconTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            downloadIcon.GestureRecognizers.Add(downloadIconTap);
            actionsLayout.Children.Add(downloadIcon);

            var downloadLabel = new Label
            {
                AutomationId = "DocumentIcon",
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            downloadLabel.Style = (Style)Resource("ClickHereLabelStyle");
            // The caption comes from the "Download" resource key and follows changes to it.
            downloadLabel.SetDynamicResource(Label.TextProperty, "Download");
            downloadLabel.TextColor = (Color)Resource("MarineBlack");
            downloadLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            var downloadLabelTap = new TapGestureRecognizer();
            // Tapping the label runs the same command, with the same item, as tapping the icon.
            downloadLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DownloadTapCommand", source: DocumentAndCert));
            downloadLabelTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            downloadLabel.GestureRecognizers.Add(downloadLabelTap);
            actionsLayout.Children.Add(downloadLabel);

            var viewIcon = new Label
            {
                AutomationId = "DocumentIcon",
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            viewIcon.Style = (Style)Resource("backNavigationFontAwesome");
            viewIcon.Text = "\uF06E";
            viewIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            var viewIconTap = new TapGestureRecognizer();
            // Uses ViewDownloadTapCommand rather than DownloadTapCommand, so the View pair
            // triggers a different action.
            viewIconTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewDownloadTapCommand", source: DocumentAndCert));
            viewIconTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            viewIcon.GestureRecognizers.Add(viewIconTap);
            actionsLayout.Children.Add(viewIcon);

            var viewLabel = new Label
            {
                AutomationId = "DocumentIcon",
                HorizontalOptions = LayoutOptions.End
            };
            viewLabel.Style = (Style)Resource("ClickHereLabelStyle");
            viewLabel.SetDynamicResource(Label.TextProperty, "View");
            viewLabel.TextColor = (Color)Resource("MarineBlack");
            viewLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            var viewLabelTap = new TapGestureRecognizer();
            viewLabelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewDownloadTapCommand", source: DocumentAndCert));
            viewLabelTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            viewLabel.GestureRecognizers.Add(viewLabelTap);
            actionsLayout.Children.Add(viewLabel);

            // Nesting runs inward to outward: the action row joins the details, which join the
            // grid, card and cell layout.
            detailsLayout.Children.Add(actionsLayout);
            grid.Children.Add(detailsLayout);
            cardLayout.Children.Add(grid);
            card.Content = cardLayout;
            cellLayout.Children.Add(card);
            // The cell is returned only after its full tree is attached.
            cell.View = cellLayout;
            return cell;
        }
    }
}
