/*
 * Builds in code the cell shown for each payslip entry of PayslipPage: a row with an icon and the
 * entry's end date as month and year, and a row with an icon, the vessel name and two tappable
 * icons for email and download. Data bindings without an explicit source read from the cell's own
 * item, while the tap commands are bound to the page's BindingContext. Styles, colours and the
 * converter come from FindResource, which checks the page's resources before the application's.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PayslipPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Returns a fresh ViewCell on each call, so no controls are shared between cells; the
        /// result is typed as object.
        /// </summary>
        private object LoadDataTemplate()
        {
            var endDateIconLabel = new Label
            {
                StyleId = "EndDateIconLabel",
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                Text = "\uf073",
                TextColor = (Color)FindResource("teal")
            };
            // Row and column 0 of endDateGrid; the label takes the narrow left column.
            Grid.SetRow(endDateIconLabel, 0);
            Grid.SetColumn(endDateIconLabel, 0);

            var endDateLabel = new Label
            {
                StyleId = "EndDateLabel",
                Style = (Style)FindResource("labelHeaderDarkGreenSize16")
            };
            // The format keeps only the month name and the four-digit year of EndDate and drops
            // the day, using the current culture's month names.
            endDateLabel.SetBinding(Label.TextProperty, new Binding("EndDate", stringFormat: "{0:MMMM yyyy}"));
            Grid.SetRow(endDateLabel, 0);
            Grid.SetColumn(endDateLabel, 1);

            // Columns of 0.2* and 1* split the width 1:5, so on a 360-unit-wide row the icon
            // column gets 60 and the date 300. The vertical margin is 2.5 with no horizontal
            // margin.
            var endDateGrid = new Grid
            {
                Margin = new Thickness(0, 2.5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children =
                {
                    endDateIconLabel,
                    endDateLabel
                }
            };

            var vesselIconLabel = new Label
            {
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                Text = "\uf21a",
                TextColor = (Color)FindResource("teal")
            };
            // No row is set, so the icon sits in row 0 of vesselGrid's first column, matching the
            // icon column of endDateGrid.
            Grid.SetColumn(vesselIconLabel, 0);

            var vesselNameLabel = new Label
            {
                StyleId = "VesselNameLabel",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                Style = (Style)FindResource("labelHeaderDarkGreenSize16")
            };
            // Visibility follows the converter's result for this label's own Text, so the label's
            // display tracks whatever VesselName puts there.
            vesselNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", converter: (IValueConverter)FindResource("StringToBoolConv"), source: vesselNameLabel));
            vesselNameLabel.SetBinding(Label.TextProperty, new Binding("VesselName"));
            Grid.SetColumn(vesselNameLabel, 0);

            var mailIconLabel = new Label
            {
                StyleId = "mailIconLabel",
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                Text = "\uf0e0",
                TextColor = (Color)FindResource("darkGreen")
            };
            Grid.SetColumn(mailIconLabel, 1);
            var emailTap = new TapGestureRecognizer();
            // Inside a cell, the default BindingContext is the list item, so the command is taken
            // from the page's BindingContext through source: this.
            emailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EmailTapCommand", source: this));
            // The "." path passes the whole item as the parameter, so the command knows which
            // entry was tapped.
            emailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            mailIconLabel.GestureRecognizers.Add(emailTap);

            var downloadIconLabel = new Label
            {
                StyleId = "downloadIconLabel",
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                Text = "\uf019",
                TextColor = (Color)FindResource("darkGreen")
            };
            Grid.SetColumn(downloadIconLabel, 2);
            var downloadTap = new TapGestureRecognizer();
            downloadTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DownloadTapCommand", source: this));
            downloadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            downloadIconLabel.GestureRecognizers.Add(downloadTap);

            // The name column takes whatever width the two fixed 40-unit icon columns leave, and
            // the right margin of 15 keeps the download icon off the edge.
            var actionsGrid = new Grid
            {
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                Children =
                {
                    vesselNameLabel,
                    mailIconLabel,
                    downloadIconLabel
                }
            };
            // Places the name and action icons in the wide second column of vesselGrid, beside the
            // vessel icon.
            Grid.SetColumn(actionsGrid, 1);

            var vesselGrid = new Grid
            {
                Margin = new Thickness(0, 2.5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children =
                {
                    vesselIconLabel,
                    actionsGrid
                }
            };

            // The vertical margin of 15 spaces consecutive cells apart.
            var view = new ViewCell
            {
                View = new StackLayout
                {
                    Margin = new Thickness(0, 15),
                    Children =
                    {
                        endDateGrid,
                        vesselGrid
                    }
                }
            };

            return view;
        }

        /// <summary>
        /// Looks up the key in the page's Resources first. If that dictionary is null or lacks the
        /// key, the lookup goes to the application's Resources indexer, which throws
        /// KeyNotFoundException for an absent key. The callers' casts also throw if the stored
        /// value has another type.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
