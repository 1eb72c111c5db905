/*
 * Builds in code the item template for the page's list of selectable rules. Styles and colors come
 * from resources through FindResource, which looks in the page's resources first and then the
 * application's. Each item shows an icon next to a name, a check mark and a description. The
 * item's SelectionColor drives the border and background of two nested frames. Tapping the inner
 * frame sends the item to the SelectedRuleTapCommand on the BindingContext of the nearest
 * ContentPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ReportSafetyConcernPage : BaseViewMasterDetail
    {
        private DataTemplate CreateRuleItemTemplate()
        {
            // The factory builds a separate view tree for each item, so every binding below
            // resolves against that item's own BindingContext.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = FindResource<Style>("InterSemiBoldBaseFontLabel"),
                    TextColor = FindResource<Color>("MarineBlack"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // TailTruncation cuts the name to a single line, so a long name does not wrap.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var selectedLabel = new Label
                {
                    FontSize = 15d,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Style = FindResource<Style>("solidFontAwesomeStyle"),
                    Text = "\uF058",
                    TextColor = Color.FromHex("#2164A3"),
                    Margin = new Thickness(0, 8, 10, 0)
                };
                // The check glyph is shown only while the item's IsSelected is true.
                selectedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

                var titleLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                titleLayout.Children.Add(nameLabel);
                titleLayout.Children.Add(selectedLabel);

                var descriptionLabel = new Label
                {
                    Style = FindResource<Style>("InterMediumBaseFontLabel"),
                    TextColor = FindResource<Color>("MarineBlack"),
                    Margin = new Thickness(0, 0, 0, 10)
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");

                var textLayout = new StackLayout
                {
                    MinimumHeightRequest = 80d,
                    Spacing = 5d,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                textLayout.Children.Add(titleLayout);
                textLayout.Children.Add(descriptionLabel);

                var icon = new Image
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50d,
                    WidthRequest = 50d,
                    Margin = new Thickness(10, 8, 5, 8)
                };
                icon.SetBinding(Image.SourceProperty, "IconUri");

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    MinimumHeightRequest = 80d
                };
                rowLayout.Children.Add(icon);
                rowLayout.Children.Add(textLayout);

                var tapGesture = new TapGestureRecognizer();
                // The item's BindingContext is the rule itself, not the page's view model. This
                // binding therefore climbs to the nearest ContentPage and reads the command from
                // that page's BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "BindingContext.SelectedRuleTapCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The "." path passes the whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var innerFrame = new Frame
                {
                    Margin = new Thickness(1),
                    AutomationId = "RoundedCornerFrameView",
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    MinimumHeightRequest = 80d,
                    Style = FindResource<Style>("FrameStyle"),
                    Content = rowLayout
                };
                innerFrame.SetBinding(Frame.BorderColorProperty, "SelectionColor");
                // Only the inner frame carries the tap recognizer.
                innerFrame.GestureRecognizers.Add(tapGesture);

                var outerFrame = new Frame
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    AutomationId = "RoundedCornerFrameView",
                    HasShadow = false,
                    MinimumHeightRequest = 80d,
                    Style = FindResource<Style>("FrameStyle"),
                    Content = innerFrame
                };
                outerFrame.SetBinding(Frame.BorderColorProperty, "SelectionColor");
                // The outer frame's background takes SelectionColor, so that color shows around
                // the white inner frame, which is inset by a margin of 1.
                outerFrame.SetBinding(VisualElement.BackgroundColorProperty, "SelectionColor");

                return outerFrame;
            });
        }

        /// <summary>
        /// Returns the value stored under key if it has type T. A key with a value of another type
        /// is treated as not found.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value) && value is T pageValue)
            {
                return pageValue;
            }

            // The application's resources are searched only when the page has no matching entry.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue)
            {
                return appValue;
            }

            // When neither dictionary has a match, the result is default(T), which is null for a
            // Style.
            return default(T);
        }
    }
}
