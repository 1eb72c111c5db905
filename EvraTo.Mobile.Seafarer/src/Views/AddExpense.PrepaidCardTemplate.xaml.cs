/*
 * Builds in code the list item template for prepaid cards on the AddExpense page. Each item shows
 * a tappable selection box, the card image, a two-column grid of captions and bound values, and a
 * divider. Tapping the item or its selection box runs SelectPrepaidCardCommand from the nearest
 * ContentPage's binding context, with the card item as parameter. Font sizes and the image height
 * come from OnScreenSize values that ProvideScreenSize evaluates by hand. Styles, colors and
 * converters are resolved by FindResource, which tries the page's resources before the
 * application's.
 */
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AddExpense : BaseViewMasterDetail
    {
        private DataTemplate CreatePrepaidCardTemplate()
        {
            // The factory lambda runs for each realized item, so every item gets its own controls
            // and gesture recognizers, and bindings without a source resolve against that item.
            return new DataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0
                };
                // Each call to CreateSelectPrepaidCardGesture returns a new recognizer, so root
                // and selector each hold their own instance.
                root.GestureRecognizers.Add(CreateSelectPrepaidCardGesture());

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var selector = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = 35,
                    WidthRequest = 35
                };
                // The template's binding context is the card item, so this binding walks up to the
                // enclosing ContentPage to read the page's ExpenseHeaderItem.IsEnable and hide the
                // selector when it is false.
                selector.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.ExpenseHeaderItem.IsEnable", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                selector.GestureRecognizers.Add(CreateSelectPrepaidCardGesture());

                var checkedMark = new Label
                {
                    Margin = new Thickness(5),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                // checkedMark and uncheckedMark bind to the same IsDefaultPayrollCard flag, the
                // second through booleanInversionConverter, so only one of them shows at a time.
                checkedMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDefaultPayrollCard"));
                checkedMark.Style = (Style)FindResource("solidFontAwesomeStyle");
                checkedMark.FontSize = 25;
                checkedMark.Text = "\uF14A";
                checkedMark.TextColor = (Color)FindResource("teal");
                selector.Children.Add(checkedMark);

                var uncheckedMark = new Frame
                {
                    WidthRequest = 18,
                    HeightRequest = 18,
                    MinimumHeightRequest = 18,
                    MinimumWidthRequest = 18
                };
                uncheckedMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDefaultPayrollCard", converter: (IValueConverter)FindResource("booleanInversionConverter")));
                uncheckedMark.HorizontalOptions = LayoutOptions.Start;
                uncheckedMark.Padding = new Thickness(0);
                uncheckedMark.Margin = new Thickness(5);
                uncheckedMark.BackgroundColor = Color.Gray;
                uncheckedMark.HasShadow = false;
                // The inner frame sits inside the gray 18-unit frame with a 2-unit margin, which
                // forms the empty box shown when the card is not the default.
                uncheckedMark.Content = new Frame
                {
                    Margin = new Thickness(2),
                    HasShadow = false,
                    WidthRequest = 16,
                    HeightRequest = 16
                };
                selector.Children.Add(uncheckedMark);
                row.Children.Add(selector);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };

                var cardImage = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFit
                };
                // ProvideScreenSize picks the entry for the current screen class and returns it as
                // a double, e.g. 125 on a Small screen.
                cardImage.HeightRequest = ProvideScreenSize(new OnScreenSize
                {
                    Small = "125",
                    ExtraSmall = "100",
                    DefaultSize = "200",
                    Medium = "175",
                    Large = "200",
                    ExtraLarge = "200"
                }, cardImage, VisualElement.HeightRequestProperty);
                cardImage.Margin = new Thickness(0, 10, 0, 0);
                // When CardImage is null, the binding uses "N/A" as the image source instead.
                cardImage.SetBinding(Image.SourceProperty, new Binding("CardImage") { TargetNullValue = "N/A" });
                // Visibility follows CardImage through the nullValueConverter resource, separately
                // from the source binding above.
                cardImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("CardImage", converter: (IValueConverter)FindResource("nullValueConverter")));
                details.Children.Add(cardImage);

                // Star widths of 40 and 60 split the grid's width in that proportion, e.g. 300
                // units gives columns of 120 and 180.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) }
                    }
                };

                // Captions and values are matched by position, so the third caption lines up with
                // the third value. Any reorder or addition must be made in both stacks.
                var captions = new StackLayout { Margin = new Thickness(15, 10, 0, 0) };
                Grid.SetColumn(captions, 0);
                captions.Children.Add(CreateCaptionLabel("Card Id"));
                captions.Children.Add(CreateCaptionLabel("Client Name"));
                captions.Children.Add(CreateCaptionLabel("Bank Name"));
                grid.Children.Add(captions);

                var values = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };
                Grid.SetColumn(values, 1);
                values.Children.Add(CreateValueLabel("UniqueCardIdentifier"));
                values.Children.Add(CreateValueLabel("ClientName"));
                values.Children.Add(CreateValueLabel("BankName"));
                grid.Children.Add(values);

                details.Children.Add(grid);

                var divider = new BoxView();
                divider.Style = (Style)FindResource("DividerBoxviewDarkStyle");
                divider.Margin = new Thickness(0, 5, 0, 0);
                details.Children.Add(divider);

                row.Children.Add(details);
                root.Children.Add(row);
                return root;
            });
        }

        /// <summary>
        /// The command binding goes through the ancestor ContentPage's binding context, while "."
        /// passes the card item itself as the command parameter.
        /// </summary>
        private static TapGestureRecognizer CreateSelectPrepaidCardGesture()
        {
            var gesture = new TapGestureRecognizer();
            gesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectPrepaidCardCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return gesture;
        }

        private Label CreateCaptionLabel(string text)
        {
            var label = new Label { Text = text };
            // The size is resolved once, when the label is created, e.g. 18 on an ExtraLarge
            // screen or 10 on an ExtraSmall one.
            label.FontSize = ProvideScreenSize(CreateLabelFontSize(), label, Label.FontSizeProperty);
            label.Style = (Style)FindResource("InterMediumBaseFontLabel");
            label.TextColor = (Color)FindResource("MarineBlack");
            return label;
        }

        /// <summary>
        /// path is a property name on the card item, because the label inherits the item as its
        /// binding context.
        /// </summary>
        private Label CreateValueLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(path));
            label.FontSize = ProvideScreenSize(CreateLabelFontSize(), label, Label.FontSizeProperty);
            label.Style = (Style)FindResource("InterSemiBoldBaseFontLabel");
            label.TextColor = (Color)FindResource("MarineBlack");
            return label;
        }

        /// <summary>
        /// A new instance is returned for each call, so every label evaluates its own OnScreenSize.
        /// </summary>
        private static OnScreenSize CreateLabelFontSize()
        {
            return new OnScreenSize
            {
                Small = "11",
                ExtraSmall = "10",
                DefaultSize = "13",
                Medium = "14",
                Large = "15",
                ExtraLarge = "18"
            };
        }

        /// <summary>
        /// The service provider holds only an IProvideValueTarget that names the target object and
        /// property, mimicking what the XAML loader supplies to a markup extension. The result is
        /// cast to double because both callers set double-typed properties.
        /// </summary>
        private static double ProvideScreenSize(OnScreenSize size, BindableObject target, BindableProperty property)
        {
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { target }, property, null));
            return (double)((IMarkupExtension)size).ProvideValue(serviceProvider);
        }

        /// <summary>
        /// The page's own dictionary wins when it holds the key. Otherwise the application-wide
        /// dictionary is indexed directly, and a key missing there is not handled by this method.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
