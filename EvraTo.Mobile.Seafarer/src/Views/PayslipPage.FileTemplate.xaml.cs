/*
 * Builds, in code, a row view for one payslip file: a glyph icon, the file name bound to the
 * item's ETTDesc, and mail and download icons whose taps run commands taken from the context of
 * the element Payslip. Each tap passes the row's own data item as the parameter. Styles, colours
 * and the converter are looked up through FindTemplateResource, which tries the page's resources
 * before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PayslipPage : BaseViewMasterDetail
    {
        private object LoadPayslipItemTemplate()
        {
            // Sits alone in column 0 of the outer row grid, beside the detail grid.
            var fileIconLabel = new Label
            {
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindTemplateResource("solidFontAwesomeStyle"),
                Text = "\uF1C1",
                TextColor = (Color)FindTemplateResource("teal")
            };
            Grid.SetColumn(fileIconLabel, 0);

            var fileNameLabel = new Label
            {
                StyleId = "FileNameLabel",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap
            };
            // Visibility follows the label's own Text through the converter resource, so it is
            // re-evaluated each time the ETTDesc binding changes Text.
            fileNameLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Text", converter: (IValueConverter)FindTemplateResource("StringToBoolConv"), source: fileNameLabel));
            fileNameLabel.Style = (Style)FindTemplateResource("labelHeaderDarkGreenSize16");
            fileNameLabel.SetBinding(Label.TextProperty, "ETTDesc");
            Grid.SetColumn(fileNameLabel, 0);

            var mailIconLabel = new Label
            {
                StyleId = "mailIconLabel",
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                Style = (Style)FindTemplateResource("solidFontAwesomeStyle"),
                Text = "\uF0E0",
                TextColor = (Color)FindTemplateResource("darkGreen")
            };
            Grid.SetColumn(mailIconLabel, 1);
            var emailTap = new TapGestureRecognizer();
            // The source is Payslip rather than the row, because the row's BindingContext is the
            // data item and holds no commands; the path reaches through Payslip's BindingContext
            // to find the command.
            emailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EmailTapCommand", source: Payslip));
            // The "." path passes the whole row item, so the command knows which file was tapped.
            emailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            mailIconLabel.GestureRecognizers.Add(emailTap);

            var downloadIconLabel = new Label
            {
                StyleId = "downloadIconLabel",
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                Style = (Style)FindTemplateResource("solidFontAwesomeStyle"),
                Text = "\uF019",
                TextColor = (Color)FindTemplateResource("darkGreen")
            };
            Grid.SetColumn(downloadIconLabel, 2);
            var downloadTap = new TapGestureRecognizer();
            // Resolved the same way as the email command, through Payslip's BindingContext.
            downloadTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DownloadTapCommand", source: Payslip));
            downloadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            downloadIconLabel.GestureRecognizers.Add(downloadTap);

            // The star column takes whatever the two fixed 40-unit icon columns and the 15-unit
            // right margin leave: with 300 units available, the name gets 300 - 15 - 80 = 205.
            var detailGrid = new Grid
            {
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(detailGrid, 1);
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            detailGrid.Children.Add(fileNameLabel);
            detailGrid.Children.Add(mailIconLabel);
            detailGrid.Children.Add(downloadIconLabel);

            var rowGrid = new Grid
            {
                Margin = new Thickness(0, 2.5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The star weights 0.2 and 1 split the width 1:5, so a 360-unit row gives the icon 60
            // and the detail grid 300.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            rowGrid.Children.Add(fileIconLabel);
            rowGrid.Children.Add(detailGrid);

            var container = new StackLayout
            {
                Margin = new Thickness(0, 15)
            };
            container.Children.Add(rowGrid);

            // The whole layout is wrapped in a ViewCell and returned as object.
            return new ViewCell { View = container };
        }

        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Reached only when the page has no resources or lacks the key; the application
            // dictionary is then indexed directly, with no existence check.
            return Application.Current.Resources[key];
        }
    }
}
