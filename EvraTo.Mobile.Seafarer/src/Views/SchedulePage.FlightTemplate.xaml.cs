/*
 * Builds in code the list cell for one flight event: a tappable rounded frame holding a two-column
 * grid. The narrow column stacks a category icon, the day number and an upper-cased month. The
 * wide column holds the title, an optional one-line detail, and a three-row route grid of
 * locations, times and dates on either side of a glyph. Every item-specific value is a binding
 * against the cell's BindingContext, so one tree serves whichever event the list assigns. Styles,
 * colours and converters come from FindResource, and platform or screen-size font sizes come from
 * ProvideValue; both read parentValues, which must be non-null before LoadDataTemplate runs.
 */
namespace EvraTo.Mobile.Seafarer.Views {
    using System;
    using System.Collections.Generic;
    using FFImageLoading.Forms;
    using EvraTo.Mobile.Seafarer.CustomControls;
    using EvraTo.Mobile.Seafarer.Extension;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Xaml.Internals;

    public partial class SchedulePage : BaseViewMasterDetail {

        private sealed partial class FlightEventTemplate {

            /// <summary>
            /// Each call creates a new ViewCell and a new control tree. The returned cell's View is
            /// outerStack wrapping the frame, and the result is returned as object.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var outerStack = new StackLayout();

                var frame = new Xamarin.Forms.PancakeView.PancakeView();
                frame.AutomationId = "FlightEventsTemplateView";
                frame.Style = (Style)FindResource("SheduleEventFrameStyle");

                var tapGesture = new TapGestureRecognizer();
                // The tap command is looked up on the nearest ContentPage ancestor's
                // BindingContext rather than on the item. Without the FindAncestor source,
                // "FlightTapped" would resolve against the flight event itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.FlightTapped",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The path "." passes the whole bound item as the command parameter, so the page
                // command receives the tapped event.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tapGesture);

                // The 10-unit bottom padding is the only padding, giving space below the route
                // grid inside the frame.
                var grid = new Grid { Padding = new Thickness(0, 0, 0, 10) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The two star widths share the row width in the ratio 17:80. For example, 388
                // units of width gives 388*17/97 = 68 for the date column and 388*80/97 = 320 for
                // the detail column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(17, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });

                var dateStack = new StackLayout {
                    Margin = new Thickness(10, 14, 14, 2),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };

                var categoryIcon = new SvgIcon { Margin = new Thickness(9, 0, 0, 1.8) };
                categoryIcon.SetBinding(SvgIcon.ColorValueProperty, "CategoryColor");
                categoryIcon.HeightRequest = 24;
                categoryIcon.WidthRequest = 24;
                categoryIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                // The icon's source and its colour (bound just above) both come from the item, so
                // each category can show its own image and tint.
                categoryIcon.SetBinding(CachedImage.SourceProperty, "Icon");
                categoryIcon.VerticalOptions = LayoutOptions.Start;
                dateStack.Children.Add(categoryIcon);

                var dayLabel = new Label {
                    Margin = new Thickness(10, 1.8, 0, 1),
                    Padding = new Thickness(0)
                };
                dayLabel.Style = (Style)FindResource("InterMediumBaseFontLabel");
                // The OnPlatformExtension is resolved through ProvideValue against
                // Label.FontSizeProperty, so the "20"/"18" strings come back as a number for the
                // running platform. The cast to double depends on that conversion.
                dayLabel.FontSize = (double)ProvideValue(new OnPlatformExtension { Android = "20", iOS = "18" }, dayLabel, Label.FontSizeProperty);
                dayLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                dayLabel.HorizontalTextAlignment = TextAlignment.Center;
                dayLabel.HeightRequest = 24;
                // "{0:dd}" gives a two-digit day, for example "05" for the fifth of the month.
                dayLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:dd}"));
                dayLabel.TextColor = (Color)FindResource("MarineBlack");
                dayLabel.VerticalOptions = LayoutOptions.Start;
                dateStack.Children.Add(dayLabel);

                // The negative top margin pulls the month up under the day label, which has a
                // fixed height of 24.
                var monthLabel = new Label { Margin = new Thickness(11, -3, 0, 0) };
                // Resolution happens in two levels. Each platform slot is first filled by an
                // OnScreenSize value for the current screen size, and the outer extension then
                // picks the slot for the running platform. On iOS with a Large screen, the iOS
                // slot becomes "11" and the label gets 11.
                var monthFontSize = new OnPlatformExtension();
                monthFontSize.Android = ProvideValue(
                    new OnScreenSize { DefaultSize = "11", Medium = "10", Large = "10", ExtraLarge = "15" },
                    monthFontSize, typeof(OnPlatformExtension).GetProperty("Android"));
                monthFontSize.iOS = ProvideValue(
                    new OnScreenSize { DefaultSize = "7", Medium = "10", Large = "11", ExtraLarge = "12" },
                    monthFontSize, typeof(OnPlatformExtension).GetProperty("iOS"));
                monthLabel.FontSize = (double)ProvideValue(monthFontSize, monthLabel, Label.FontSizeProperty);
                monthLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                monthLabel.HorizontalTextAlignment = TextAlignment.Start;
                monthLabel.Style = (Style)FindResource("LabelSmallStyle");
                // "{0:MMM}" yields the culture's abbreviated month name, and the TextTransform
                // below upper-cases it, for example "Mar" becomes "MAR".
                monthLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:MMM}"));
                monthLabel.TextTransform = TextTransform.Uppercase;
                monthLabel.VerticalOptions = LayoutOptions.Start;
                dateStack.Children.Add(monthLabel);
                grid.Children.Add(dateStack);

                var detailStack = new StackLayout {
                    Margin = new Thickness(0, 15, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Only the detail stack is given a column. The date stack keeps the default column
                // 0.
                Grid.SetColumn(detailStack, 1);

                var titleLabel = new Label();
                titleLabel.Style = (Style)FindResource("LabelTitleStyle");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.TextColor = (Color)FindResource("MarineBlack");
                titleLabel.FontSize = 15;
                detailStack.Children.Add(titleLabel);

                // One line with tail truncation keeps the cell height steady when Detail is long.
                var detailLabel = new Label {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                detailLabel.Style = (Style)FindResource("LabelDetailStyle");
                detailLabel.FontSize = 12;
                detailLabel.SetBinding(Label.TextProperty, "Detail");
                // Visibility is driven by Detail through the converter registered as
                // "nulltoboolconverter", so whether the line shows depends on that converter's
                // mapping.
                detailLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Detail", converter: (IValueConverter)FindResource("nulltoboolconverter")));
                detailLabel.TextColor = (Color)FindResource("MarineBlack");
                detailStack.Children.Add(detailLabel);

                // Column 0 holds the start values, the fixed 50-unit column 1 holds the glyph, and
                // column 2 holds the end values. The rows are location, time and date, each sized
                // to its content.
                var routeGrid = new Grid {
                    Margin = new Thickness(0, 6, 0, 0),
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = 50 },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    HorizontalOptions = LayoutOptions.Start,
                    RowDefinitions = {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var startLocationLabel = new Label();
                startLocationLabel.Style = (Style)FindResource("InterSemiBoldBaseFontLabel");
                startLocationLabel.FontSize = 10;
                startLocationLabel.HorizontalOptions = LayoutOptions.Start;
                startLocationLabel.HorizontalTextAlignment = TextAlignment.Start;
                startLocationLabel.SetBinding(Label.TextProperty, "StartLocation");
                startLocationLabel.TextColor = (Color)FindResource("MarineBlack");
                startLocationLabel.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(startLocationLabel, 0);
                Grid.SetColumn(startLocationLabel, 0);
                routeGrid.Children.Add(startLocationLabel);

                var startTimeLabel = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                startTimeLabel.Style = (Style)FindResource("LabelSubDetailStyle");
                // "HH:mm" is a 24-hour time, for example 14:05.
                startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:HH:mm}"));
                startTimeLabel.VerticalOptions = LayoutOptions.Center;
                startTimeLabel.FontSize = 11;
                Grid.SetRow(startTimeLabel, 1);
                Grid.SetColumn(startTimeLabel, 0);
                startTimeLabel.Margin = new Thickness(0, 0, 0, 2);
                routeGrid.Children.Add(startTimeLabel);

                var startDateLabel = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                startDateLabel.Style = (Style)FindResource("LabelSubDetailStyle");
                // The value passes through "stringconverter" and is then formatted as "{0:ddd, dd
                // MMM}", for example "Tue, 05 Mar". When the bound value comes out null,
                // TargetNullValue shows "TBC" instead.
                startDateLabel.SetBinding(Label.TextProperty,
                    new Binding("StartDate",
                        converter: (IValueConverter)FindResource("stringconverter"),
                        stringFormat: "{0:ddd, dd MMM}") { TargetNullValue = "TBC" });
                startDateLabel.VerticalOptions = LayoutOptions.Center;
                startDateLabel.FontSize = 11;
                Grid.SetRow(startDateLabel, 2);
                Grid.SetColumn(startDateLabel, 0);
                routeGrid.Children.Add(startDateLabel);

                var arrowLabel = new Label { FontSize = 15, HorizontalOptions = LayoutOptions.CenterAndExpand };
                arrowLabel.Style = (Style)FindResource("solidFontAwesomeStyle");
                arrowLabel.Text = "\uF061";
                arrowLabel.TextColor = (Color)FindResource("MarineBlack");
                arrowLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                // No row is set for the glyph, so it sits in row 0, level with the start and end
                // locations.
                Grid.SetColumn(arrowLabel, 1);
                routeGrid.Children.Add(arrowLabel);

                // This FontSize is a local value, and in Xamarin.Forms a local value outranks any
                // size set by the style applied afterwards.
                var endTimeLabel = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 10
                };
                endTimeLabel.Style = (Style)FindResource("LabelSubDetailStyle");
                // The end time uses the same "HH:mm" format as the start time, but it is bound to
                // EndDate.
                endTimeLabel.SetBinding(Label.TextProperty, new Binding("EndDate", stringFormat: "{0:HH:mm}"));
                endTimeLabel.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(endTimeLabel, 1);
                Grid.SetColumn(endTimeLabel, 2);
                routeGrid.Children.Add(endTimeLabel);

                var endLocationLabel = new Label();
                endLocationLabel.Style = (Style)FindResource("InterSemiBoldBaseFontLabel");
                endLocationLabel.FontSize = 11;
                endLocationLabel.HorizontalOptions = LayoutOptions.Start;
                endLocationLabel.HorizontalTextAlignment = TextAlignment.Start;
                endLocationLabel.SetBinding(Label.TextProperty, "EndLocation");
                endLocationLabel.TextColor = (Color)FindResource("MarineBlack");
                endLocationLabel.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(endLocationLabel, 0);
                Grid.SetColumn(endLocationLabel, 2);
                endLocationLabel.Margin = new Thickness(0, 2, 0, 2);
                routeGrid.Children.Add(endLocationLabel);

                var endDateLabel = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 11
                };
                endDateLabel.Style = (Style)FindResource("LabelSubDetailStyle");
                // This mirrors the start date: it uses the same converter, format and "TBC"
                // fallback, applied to EndDate.
                endDateLabel.SetBinding(Label.TextProperty,
                    new Binding("EndDate",
                        converter: (IValueConverter)FindResource("stringconverter"),
                        stringFormat: "{0:ddd, dd MMM}") { TargetNullValue = "TBC" });
                endDateLabel.VerticalOptions = LayoutOptions.Center;
                Grid.SetRow(endDateLabel, 2);
                Grid.SetColumn(endDateLabel, 2);
                routeGrid.Children.Add(endDateLabel);

                // The route grid is added last, so it sits under the title and detail lines in the
                // detail column.
                detailStack.Children.Add(routeGrid);
                grid.Children.Add(detailStack);
                frame.Content = grid;
                outerStack.Children.Add(frame);
                cell.View = outerStack;
                return cell;
            }

            /// <summary>
            /// The lookup checks parentValues in array order, and the first VisualElement whose
            /// Resources holds the key wins. Entries that are not VisualElements are skipped.
            /// Application.Current.Resources is checked only after all of those. If the key is
            /// missing everywhere, a KeyNotFoundException is thrown, so a misspelt key fails when
            /// the template loads rather than leaving a default look.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value)) {
                        return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /// <summary>
            /// The extension gets a service provider whose IProvideValueTarget reports the target
            /// object and property. Its parent chain is the target followed by parentValues. For
            /// example, with three parentValues the new array has four entries: the target at index
            /// 0 and the copies at indexes 1 to 3. The result is whatever the extension returns,
            /// and callers cast it to the type they need.
            /// </summary>
            private object ProvideValue(IMarkupExtension extension, object target, object targetProperty) {
                var parents = new object[parentValues.Length + 1];
                parents[0] = target;
                Array.Copy(parentValues, 0, parents, 1, parentValues.Length);
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(parents, targetProperty, null));
                return extension.ProvideValue(serviceProvider);
            }
        }
    }
}
