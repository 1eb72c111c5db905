/*
 * Builds, in code, the list cell that shows one schedule event on this page. Each control's text
 * or colour is bound by property name to the cell's binding context, which is expected to expose
 * Color, Icon, StartDate, Title, TimeLabel and Detail. Styles and colours come from FindResource,
 * which looks in the page's resources before the application's. The controls nest as follows: a
 * colour bar and a content grid sit inside a card grid, the card grid is the content of a
 * PancakeView card, and the card sits in a StackLayout that becomes the cell's View.
 */
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    using System;
    using Prism.Services;
    using Telerik.XamarinForms.Primitives;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.Xaml;
    using DateTime = System.DateTime;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : BaseViewMasterDetail
    {
        public SchedulePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Looks up a resource by key, checking the page's own dictionary first so that page-level
        /// entries take precedence over application-wide ones with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The fallback uses the indexer rather than TryGetValue, so a key that is in neither
            // dictionary is not turned into a null result here. Callers cast the result straight
            // to Style or Color.
            return Xamarin.Forms.Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns a new cell with a fresh set of controls on each call. All bindings use string
        /// paths, so they resolve against whatever object becomes the cell's BindingContext.
        /// </summary>
        private Xamarin.Forms.ViewCell CreateDefaultEventsCell()
        {
            var colorBar = new BoxView();
            // The bound Color value fills the 8-unit-wide first column of the card grid, giving a
            // coloured strip along the card's edge.
            colorBar.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, "Color");

            var iconLabel = new Label
            {
                AutomationId = "CurrentStatusColor",
                FontSize = 28,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                TextColor = Color.FromRgb(128, 26, 6),
                VerticalOptions = LayoutOptions.Start
            };
            // Icon is expected to be a glyph string rendered by the style looked up under the
            // "solidFontAwesomeStyle" key.
            iconLabel.SetBinding(Label.TextProperty, "Icon");

            var dayLabel = new Label
            {
                Margin = new Thickness(0, 1.8, 0, 1),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("InterMediumBaseFontLabel"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            // The "dd" format always gives two digits, so the fifth day of a month shows as "05".
            dayLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:dd}"));

            var monthLabel = new Label
            {
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("InterMediumBaseFontLabel"),
                VerticalOptions = LayoutOptions.End
            };
            // "MMM" gives the abbreviated month name for the current culture, shown under the day
            // number.
            monthLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: "{0:MMM}"));

            var dateStack = new StackLayout
            {
                Padding = new Thickness(19, 14, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The children stack top to bottom in this order: icon, then day, then month.
            dateStack.Children.Add(iconLabel);
            dateStack.Children.Add(dayLabel);
            dateStack.Children.Add(monthLabel);

            var titleLabel = new Label
            {
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize14SemiBold"),
                TextColor = (Color)FindResource("MarineBlack"),
                FontSize = 15
            };
            // Title, time and detail stack vertically in the second column. Only the detail label
            // truncates its tail, so long titles wrap instead.
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var timeLabel = new Label
            {
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize12"),
                TextColor = (Color)FindResource("MarineBlack"),
                FontSize = 12
            };
            timeLabel.SetBinding(Label.TextProperty, "TimeLabel");

            var detailLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize12"),
                TextColor = (Color)FindResource("MarineBlack"),
                FontSize = 11
            };
            detailLabel.SetBinding(Label.TextProperty, "Detail");

            var textStack = new StackLayout
            {
                Padding = new Thickness(14, 15, 5, 2),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Grid.SetColumn is an attached property, so setting it before the stack is added to
            // the grid still takes effect.
            Grid.SetColumn(textStack, 1);
            textStack.Children.Add(titleLabel);
            textStack.Children.Add(timeLabel);
            textStack.Children.Add(detailLabel);

            var contentGrid = new Grid
            {
                Padding = new Thickness(0, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // This places the content grid in column 1 of the card grid. The colour bar has no
            // column set, so it stays in column 0.
            Grid.SetColumn(contentGrid, 1);
            contentGrid.Children.Add(dateStack);
            contentGrid.Children.Add(textStack);

            var cardGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 8 },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            cardGrid.Children.Add(colorBar);
            cardGrid.Children.Add(contentGrid);

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                AutomationId = "DefaultEventsTemplateView",
                Style = (Style)FindResource("SheduleEventFrameStyle"),
                Content = cardGrid
            };

            var root = new StackLayout();
            root.Children.Add(card);

            // The root StackLayout wraps the card and becomes the cell's only view.
            return new Xamarin.Forms.ViewCell { View = root };
        }
    }
}
