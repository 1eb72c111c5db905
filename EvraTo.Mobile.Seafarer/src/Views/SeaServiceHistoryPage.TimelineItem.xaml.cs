/*
 * Builds, in code, the visual row for one entry in the sea service history list: a vertical
 * timeline marker on the left and a shadowed card on the right showing vessel name, rank,
 * duration, dates and an attachment link. LoadDataTemplate composes the layout and binds each part
 * to the row item's properties. GetResource and FindReference resolve styles, colors, converters
 * and a named page element by walking parentValues, and GetResource then falls back to the
 * application resources. Taps on the header and the attachment row run commands from the
 * BindingContext of the element named SeaServiceHistoryBaseView, so that name must be found in a
 * name scope of one of parentValues when the template loads.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class SeaServiceHistoryPage : BaseView
    {
        private sealed partial class TimelineItemTemplate
        {
            /// <summary>
            /// Builds a fresh view tree on each call, so every element created here belongs to one
            /// row. Bindings are set by path only, so their values come from whatever item becomes
            /// the BindingContext of the returned view.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Left-hand timeline column: a connector above, a glyph marker in the Auto middle
                // row, and a connector below. The two Star rows split the leftover height evenly,
                // so the marker stays vertically centred however tall the card grows. The top
                // connector's visibility follows IsFirstItem and the bottom one's follows
                // IsLastItem, each through the booleanInversionConv converter, so the connectors
                // can be hidden at the ends of the list.
                var timelineView = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    },
                    RowSpacing = 1,
                    VerticalOptions = LayoutOptions.Fill,
                    Children =
                    {
                        new BoxView { Color = (Color)GetResource("lightGrey"), HorizontalOptions = LayoutOptions.Center, WidthRequest = 3 }.Invoke(view => view.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstItem", converter: (IValueConverter)GetResource("booleanInversionConv")))),
                        new Label { FontSize = 16, HorizontalOptions = LayoutOptions.Center, Style = GetResource("solidFontAwesomeStyle") as Style, Text = "\uF111", TextColor = (Color)GetResource("lightGrey") }.Invoke(view => Grid.SetRow(view, 1)),
                        new BoxView { Color = (Color)GetResource("lightGrey"), HorizontalOptions = LayoutOptions.Center, WidthRequest = 3 }.Invoke(view =>
                        {
                            // The top connector needs no row call because row 0 is the default;
                            // this one must be placed in row 2 below the marker.
                            view.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLastItem", converter: (IValueConverter)GetResource("booleanInversionConv")));
                            Grid.SetRow(view, 2);
                        }),
                    }
                };

                // With no Grid.SetColumn call it shares column 0 of detailsView with the timeline.
                // HorizontalOptions End plus the -8 right margin push it past the column edge
                // toward the card.
                var arrowLabel = new Label
                {
                    Margin = new Thickness(0, 0, -8, 0),
                    FontSize = 22,
                    HorizontalOptions = LayoutOptions.End,
                    Style = GetResource("solidFontAwesomeStyle") as Style,
                    Text = "\uF0D9",
                    TextColor = (Color)GetResource("teal"),
                    VerticalOptions = LayoutOptions.Center
                };

                #region Vessel header
                // Card header; it lands in row 0 of cardGrid because no row is set.
                var vesselHeaderStack = new StackLayout
                {
                    Margin = new Thickness(2, 0, 5, 1),
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label { Margin = new Thickness(16, 10, 0, 8), AutomationId = "VesselTypeIcon", FontSize = 15, HorizontalOptions = LayoutOptions.Start, Style = GetResource("solidFontAwesomeStyle") as Style, Text = "\uF21A", TextColor = Color.White, VerticalOptions = LayoutOptions.Center },
                        new Label { AutomationId = "VesselNameTitle", HorizontalOptions = LayoutOptions.StartAndExpand, Style = GetResource("logInSubHeaderStyle") as Style, VerticalOptions = LayoutOptions.Center }.Invoke(view => view.SetBinding(Label.TextProperty, "VesselName")),
                        new Label { AutomationId = "RightIcon", FontAttributes = FontAttributes.Bold, FontSize = 15, Style = GetResource("ClickHereLabelStyle") as Style, TextColor = Color.White, VerticalOptions = LayoutOptions.Center }.Invoke(view =>
                        {
                            // A dynamic resource rather than fixed text: the label reads the
                            // resource keyed ViewDetails and updates if that resource is replaced.
                            view.SetDynamicResource(Label.TextProperty, "ViewDetails");
                        })
                    }
                };
                // A tap anywhere in the header stack runs the command. The command comes from the
                // BindingContext of the element that FindReference locates by name, not from the
                // row item, while the "." path passes the whole row item as the parameter.
                vesselHeaderStack.GestureRecognizers.Add(new TapGestureRecognizer().Invoke(view =>
                {
                    view.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.VessetDetailsCommand", source: FindReference("SeaServiceHistoryBaseView")));
                    view.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                }));
                #endregion

                #region Rank and duration summary
                // Rank sits on the left and the duration summary is pushed to the right edge by
                // EndAndExpand inside this horizontal stack.
                var col1StackView = new StackLayout
                {
                    Margin = new Thickness(4, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label { AutomationId = "PortIcon", FontSize = 20, Style = GetResource("solidFontAwesomeStyle") as Style, Text = "\uF0A3", TextColor = (Color)GetResource("teal"), VerticalOptions = LayoutOptions.Center },
                        new Label { AutomationId = "RankTitle", Style = GetResource("QuestionHeaderStyle") as Style, VerticalOptions = LayoutOptions.Center }.Invoke(view => view.SetBinding(Label.TextProperty, "Rank")),
                        new Label { AutomationId = "RankTitle", HorizontalOptions = LayoutOptions.EndAndExpand, Style = GetResource("QuestionHeaderStyle") as Style, VerticalOptions = LayoutOptions.Center }.Invoke(view => view.SetBinding(Label.TextProperty, "DurationSummary"))
                    }
                };
                #endregion

                #region Duration
                // The Auto column sizes to the calendar glyph, and the Star column gives the
                // Duration text the remaining width.
                var durationGrid = new Grid
                {
                    Margin = new Thickness(4, 4, 0, 1),
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
                    Children =
                    {
                        new Label { AutomationId = "DateIcon", FontSize = 20, Style = GetResource("regularFontAwesomeStyle") as Style, Text = "\uF073", TextColor = (Color)GetResource("teal") },
                        new Label { Margin = new Thickness(2, 0, 0, 0), AutomationId = "TimeSpan", Style = GetResource("labelHeaderDarkGreenSize16") as Style }.Invoke(view =>
                        {
                            view.SetBinding(Label.TextProperty, "Duration");
                            Grid.SetColumn(view, 1);
                        })
                    }
                };
                // The whole grid's visibility follows the Duration text through StringToBoolConv,
                // so this row can be hidden depending on that value.
                durationGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Duration", converter: (IValueConverter)GetResource("StringToBoolConv")));
                #endregion

                #region Attachment Count
                // Children are added after construction below, and the order of the Add calls is
                // the left-to-right order on screen.
                var documentStack = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 1),
                    Orientation = StackOrientation.Horizontal,
                    StyleId = "DocumentStack"
                };
                // ShowAttachmentCount is bound with no converter, so it is expected to be a
                // boolean on the row item.
                documentStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAttachmentCount"));
                #endregion
                #region OnClick Document and Certs
                // Uses the same named command source as the header, but passes only the item's
                // ServiceDetailId instead of the whole item.
                documentStack.GestureRecognizers.Add(new TapGestureRecognizer().Invoke(view =>
                {
                    view.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToDocumentAndCertCommand", source: FindReference("SeaServiceHistoryBaseView")));
                    view.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("ServiceDetailId"));
                }));
                #endregion
                documentStack.Children.Add(new Label { StyleId = "DocumentIconLabel", FontSize = 20, HorizontalTextAlignment = TextAlignment.Center, Style = GetResource("solidFontAwesomeStyle") as Style, Text = "\uF0C6", TextColor = (Color)GetResource("teal") });
                documentStack.Children.Add(new Label { StyleId = "DocumentLabel", Margin = new Thickness(4, 0, 0, 0), Style = GetResource("ClickHereLabelStyle") as Style }.Invoke(view =>
                {
                    // The count is formatted into the text, for example AttachmentCount 3 shows
                    // "View Document (3)".
                    view.SetBinding(Label.TextProperty, new Binding("AttachmentCount", stringFormat: "View Document ({0})"));
                }));
                // EndAndExpand pushes this chevron glyph to the far right of the attachment row.
                documentStack.Children.Add(new Label { StyleId = "LblRightDocIcon", FontAttributes = FontAttributes.Bold, FontSize = 25, HorizontalOptions = LayoutOptions.EndAndExpand, Style = GetResource("solidFontAwesomeStyle") as Style, Text = "\uF105", TextColor = (Color)GetResource("darkGreen") });

                // Stacks the rank, duration and attachment rows vertically on a lightGrey panel.
                // Its 5-unit left margin lets the teal background of cardGrid show as a strip
                // along the panel's left edge.
                var detailsStackView = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(10),
                    BackgroundColor = (Color)GetResource("lightGrey"),
                    Children = { col1StackView, durationGrid, documentStack }
                };
                // Row 1 is the Star row of cardGrid, so the details panel takes the height left
                // over after the Auto header.
                Grid.SetRow(detailsStackView, 1);

                #region History Detail View
                var cardGrid = new Grid
                {
                    BackgroundColor = (Color)GetResource("teal"),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    },
                    Children = { vesselHeaderStack, detailsStackView }
                };

                // ProvideValue is called directly with a null service provider, outside XAML, to
                // obtain the DropShadow object for the card.
                IMarkupExtension<DropShadow> shadow = new ShadowMarkupExtension { BlurRadius = 5f };
                var cardView = new PancakeView
                {
                    Margin = new Thickness(0, 10, 10, 10),
                    Shadow = shadow.ProvideValue(null),
                    Content = cardGrid
                };
                // The card takes column 1 of detailsView, while the timeline and arrow stay in
                // column 0.
                Grid.SetColumn(cardView, 1);

                // Column widths 0.1* and 1* give the timeline 0.1/1.1 of the width, about 9%; on
                // 330 units that is 30 for the timeline and 300 for the card.
                var detailsView = new Grid
                {
                    Margin = new Thickness(5, 0),
                    AutomationId = "HistoryDetailsList",
                    ColumnDefinitions =
                        { new ColumnDefinition { Width = new GridLength(.1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                    Children = { timelineView, arrowLabel, cardView }
                };
                #endregion

                // The composed row is returned through the View property of NonSelectableListView,
                // typed as object, so the caller decides how it is used.
                return new NonSelectableListView { View = detailsView };
            }

            /// <summary>
            /// The first entry in parentValues that is a VisualElement whose own Resources contains
            /// the key supplies the value; otherwise the application's Resources dictionary is
            /// queried. Callers cast Color and converter results directly, which throws on a value
            /// of another type, while Style lookups use as and yield null instead.
            /// </summary>
            private object GetResource(string key)
            {
                // A null parentValues is treated as empty, so the lookup goes straight to the
                // application resources.
                foreach (var parent in parentValues ?? new object[0])
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Checks the name scope attached to each BindableObject in parentValues, in order, and
            /// returns the first element registered under the name. It returns null when no scope
            /// holds it.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (var parent in parentValues ?? new object[0])
                {
                    if (parent is BindableObject bindable)
                    {
                        // Objects that have no name scope give null here and are skipped.
                        var value = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (value != null)
                            return value;
                    }
                }
                return null;
            }
        }
    }
}
