/*
 * Builds, in code, the list cell for one safety incident: a fixed-size icon beside a name and a
 * description, nested inside two light-grey-bordered frames. The icon, name and description are
 * bound by property path to IconUri, Name and Description, so they fill in from whatever item the
 * list makes the cell's binding context. Fonts, colours and frame styling are looked up by key
 * through FindResource.
 */
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class SafetyIncidentDetailsPage : BaseViewMasterDetail
    {
        private ViewCell CreateIncidentItemCell()
        {
            var iconImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 25d,
                WidthRequest = 60d,
                Margin = new Thickness(5d, 5d, 5d, 5d)
            };
            // The path is matched by name at runtime, so the bound item must expose IconUri; a
            // misspelt path leaves the image empty rather than failing to compile.
            iconImage.SetBinding(Image.SourceProperty, "IconUri");

            var nameLabel = new Label
            {
                Style = (Style)FindResource("InterSemiBoldBaseFontLabel"),
                TextColor = (Color)FindResource("MarineBlack")
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var descriptionLabel = new Label
            {
                TextColor = (Color)FindResource("MarineBlack")
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            // FillAndExpand gives this text column the row width left over after the 60-wide icon
            // and its margins.
            var textLayout = new StackLayout
            {
                Margin = new Thickness(5d, 5d, 5d, 5d),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            textLayout.Children.Add(nameLabel);
            textLayout.Children.Add(descriptionLabel);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            rowLayout.Children.Add(iconImage);
            rowLayout.Children.Add(textLayout);

            var innerFrame = new Frame
            {
                Margin = new Thickness(1d),
                AutomationId = "RoundedCornerFrameView",
                BackgroundColor = Color.White,
                HasShadow = false,
                BorderColor = Color.LightGray,
                Style = (Style)FindResource("FrameStyle"),
                Content = rowLayout
            };

            // Wraps the white inner frame so the light-grey outer frame shows around it.
            var outerFrame = new Frame
            {
                Margin = new Thickness(5d, 5d, 5d, 5d),
                AutomationId = "RoundedCornerFrameView",
                HasShadow = false,
                BorderColor = Color.LightGray,
                BackgroundColor = Color.LightGray,
                Style = (Style)FindResource("FrameStyle"),
                Content = innerFrame
            };

            // Each call builds a separate view tree, so every cell gets its own controls and
            // bindings.
            return new ViewCell
            {
                View = outerFrame
            };
        }
    }
}
