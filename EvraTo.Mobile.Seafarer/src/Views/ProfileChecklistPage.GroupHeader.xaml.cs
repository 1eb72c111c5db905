/*
 * Builds in code the header template for a grouped checklist list. Each header is a white card
 * with rounded top corners holding a left bar, a title and an italic info line. The bound
 * GroupColor value decides, through paired views, whether the bar and title are drawn in red or
 * plain. Colours, styles and the converter are looked up by key, in the page's resources first and
 * then in the application's. The cell height comes from a markup extension run outside XAML
 * through ProvideValue.
 */
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ProfileChecklistPage : BaseViewMasterDetail
    {
        /// <summary>
        /// The factory lambda runs for every header cell the list creates, so each header gets its
        /// own view tree. Its bindings read GroupHeader, GroupInfo and GroupColor from the group
        /// object used as the binding context.
        /// </summary>
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var screenSize = new OnScreenSize
                {
                    Small = "70",
                    ExtraSmall = "60",
                    Medium = "70",
                    DefaultSize = "70",
                    Large = "70"
                };
                // Without a XAML parser the extension is evaluated by hand, with the cell as
                // target and the PropertyInfo of Cell.Height as property. The result is cast
                // straight to double, so it must already be a double for this target or the cast
                // throws.
                cell.Height = (double)ProvideValue(screenSize, cell, typeof(Cell).GetProperty(nameof(Cell.Height)));

                // On iOS the requested height is 150, and on every other platform it is 60. The
                // card below uses the same rule.
                var container = new StackLayout
                {
                    Spacing = 0d,
                    HeightRequest = Device.RuntimePlatform == Device.iOS ? 150d : 60d
                };

                var card = new PancakeView
                {
                    CornerRadius = new CornerRadius(5, 5, 0, 0),
                    BackgroundColor = Color.White,
                    Margin = new Thickness(15, 10, 15, 0),
                    HeightRequest = Device.RuntimePlatform == Device.iOS ? 150d : 60d
                };

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };

                var highlightBar = new BoxView
                {
                    WidthRequest = 4d,
                    Color = (Color)FindResource("TankerRed"),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The red bar and the white bar share one slot in the row. GroupColor is used as a
                // boolean for IsVisible here, and the white bar binds the same value through the
                // converter stored under booleanInversionConverterKey.
                highlightBar.SetBinding(IsVisibleProperty, new Binding("GroupColor"));
                row.Children.Add(highlightBar);

                var plainBar = new BoxView
                {
                    WidthRequest = 4d,
                    Color = Color.White,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                plainBar.SetBinding(IsVisibleProperty, new Binding("GroupColor", converter: (IValueConverter)FindResource("booleanInversionConverterKey")));
                row.Children.Add(plainBar);

                var texts = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0d),
                    Spacing = 0d,
                    Padding = new Thickness(5d, 0d, 0d, 0d)
                };

                var highlightedHeader = new Label
                {
                    Margin = new Thickness(17, 13, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d,
                    Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
                    TextColor = (Color)FindResource("TankerRed"),
                    VerticalOptions = LayoutOptions.Start
                };
                // The title uses the same pairing as the bars. The red semibold label shows
                // GroupHeader when GroupColor is set, and the black medium label below shows it
                // through the converted binding.
                highlightedHeader.SetBinding(Label.TextProperty, new Binding("GroupHeader"));
                highlightedHeader.SetBinding(IsVisibleProperty, new Binding("GroupColor"));
                texts.Children.Add(highlightedHeader);

                var plainHeader = new Label
                {
                    Margin = new Thickness(17, 13, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d,
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack"),
                    VerticalOptions = LayoutOptions.Start
                };
                plainHeader.SetBinding(Label.TextProperty, new Binding("GroupHeader"));
                plainHeader.SetBinding(IsVisibleProperty, new Binding("GroupColor", converter: (IValueConverter)FindResource("booleanInversionConverterKey")));
                texts.Children.Add(plainHeader);

                var info = new Label
                {
                    FontAttributes = FontAttributes.Italic,
                    Margin = new Thickness(17, 0, 0, 0),
                    FontSize = 11d,
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("DarkTintGrey"),
                    VerticalOptions = LayoutOptions.Start
                };
                info.SetBinding(Label.TextProperty, new Binding("GroupInfo"));
                texts.Children.Add(info);

                // The views are nested from the inside out: the text stack goes into the row, the
                // row into the card, the card into the container, and the container becomes the
                // cell's View.
                row.Children.Add(texts);
                card.Content = row;
                container.Children.Add(card);
                cell.View = container;
                return cell;
            });
        }

        /// <summary>
        /// Page-level resources take precedence. If Resources is null or lacks the key, the
        /// application dictionary's indexer is used with no further check, so a key missing from
        /// both places fails there.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The service provider is kept minimal. It registers only IProvideValueTarget, with the
        /// given target, the property and a new empty name scope, so an extension that asks for any
        /// other service gets nothing.
        /// </summary>
        private static object ProvideValue(IMarkupExtension extension, object target, object property)
        {
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new[] { target }, property, new NameScope()));
            return extension.ProvideValue(serviceProvider);
        }
    }
}
