/*
 * Code half of the profile checklist page, which builds in code the list cell for one checklist
 * item. The cell is a white card holding a status bar and icon, the item name and an edit arrow,
 * all bound to the item's Status, Name and EditAllowed. Colours, styles and a converter come from
 * resources that FindResource looks up by key, trying the page first and then the application.
 * Tapping the card runs the page view model's navigation command with the item.
 */
using Prism.Events;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Helpers;
using EvraTo.Mobile.Seafarer.Messages;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileChecklistPage : BaseViewMasterDetail
    {
        public ProfileChecklistPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the cell that shows one checklist item.
        /// </summary>
        private ViewCell CreateChecklistItemCell()
        {
            var tapGesture = new TapGestureRecognizer();
            // The command is taken from the BindingContext of the nearest ContentPage ancestor,
            // because the cell's own BindingContext is the item and not the page view model.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.NavigateToUpdatePageCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // The "." path passes the whole checklist item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var pendingBar = new BoxView
            {
                WidthRequest = 4,
                Color = (Color)FindResource("TankerRed"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The red bar shows while Status is false, through the converter stored under
            // "booleanInversionConverterKey". The white bar below shows when Status is true, so
            // only one of the two bars is visible at a time.
            pendingBar.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Status", converter: (IValueConverter)FindResource("booleanInversionConverterKey")));

            var completeBar = new BoxView
            {
                WidthRequest = 4,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            completeBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status"));

            var completeIcon = new Label
            {
                Margin = new Thickness(20, 15, 0, 12),
                TextColor = (Color)FindResource("SecondaryColor"),
                Text = "\uF14A",
                FontSize = 13,
                Style = (Style)FindResource("solidFontAwesomeStyle")
            };
            // The tick label and the pending icon are a matched pair like the bars: the label
            // shows when Status is true, and the SVG icon shows when it is false.
            completeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status"));

            var pendingIcon = new SvgIcon
            {
                HeightRequest = 12,
                Margin = new Thickness(20, 14, 0, 12),
                HorizontalOptions = LayoutOptions.Start,
                Source = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.SquareExclamation.svg",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 15
            };
            pendingIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Status", converter: (IValueConverter)FindResource("booleanInversionConverterKey")));

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 14,
                TextColor = Color.Black,
                Margin = new Thickness(9, 12, 0, 12)
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            var arrowLabel = new Label
            {
                Text = "\uF105",
                FontSize = 14,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                TextColor = (Color)FindResource("SecondaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(8, 0, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // The arrow is shown only for items with EditAllowed true, but the tap gesture on the
            // card works either way.
            arrowLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EditAllowed"));

            var nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            nameLayout.Children.Add(nameLabel);
            nameLayout.Children.Add(arrowLabel);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // Both bars and both icons are added in this order, and since each pair shows only one
            // member, the visible row reads bar, icon, name.
            rowLayout.Children.Add(pendingBar);
            rowLayout.Children.Add(completeBar);
            rowLayout.Children.Add(completeIcon);
            rowLayout.Children.Add(pendingIcon);
            rowLayout.Children.Add(nameLayout);

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(0, -5, 5, 5),
                BackgroundColor = Color.White,
                Margin = new Thickness(15, 0, 15, 0),
                Content = rowLayout
            };
            // The gesture is attached to the card rather than to a single label, so a tap anywhere
            // on the row triggers it.
            card.GestureRecognizers.Add(tapGesture);

            var cellLayout = new StackLayout();
            cellLayout.Children.Add(card);

            return new ViewCell { View = cellLayout };
        }

        private object FindResource(string key)
        {
            // Resources is checked for null first. A key missing from the page dictionary falls
            // through to Application.Current.Resources, and the caller's cast fails if the value
            // found is not of the expected type.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
