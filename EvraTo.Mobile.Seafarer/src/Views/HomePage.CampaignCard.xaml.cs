/*
 * Builds, in code, the card that shows one campaign task on the home page: a white rounded panel
 * holding an image row over a details area with name, description, end date and a completion mark.
 * Every binding except the tap command resolves against whatever binding context the card is
 * given, so that object must expose CampaignData and IsComplete. Styles, colours, shadow and
 * converters come from FindResource, which searches the page's resources before the application's.
 * The image row height depends on the device idiom.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class HomePage : BaseViewMasterDetail
    {
        private View CreateCampaignTaskView()
        {
            // Casting the FindResource result works for the reference types here even when a key
            // is missing, but the Color casts further down unbox the result and throw if their key
            // is found in neither dictionary.
            var cardView = new PancakeView
            {
                Margin = new Thickness(20, 5, 20, 35),
                AutomationId = "RoundedCornerFrameView",
                BackgroundColor = Color.White,
                Shadow = (DropShadow)FindResource("ShadowValue"),
                Style = (Style)FindResource("FrameStyle")
            };

            var cardGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5)
            };
            // Row 0 holds the image at an idiom-dependent height. Row 1 sizes to the details grid.
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GetImageRowHeight() });
            cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The recognizer sits on the whole card grid, so a tap anywhere on the card fires it.
            var tapGesture = new TapGestureRecognizer();
            // The command is read from the binding context of the element named HomePageBaseView,
            // not from the card's own context, so the page view model handles every card's tap.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SelectedCampaignTaskCommand", source: FindByName("HomePageBaseView")));
            // The "." path passes the card's own binding context as the parameter, telling the
            // shared command which task was tapped.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            cardGrid.GestureRecognizers.Add(tapGesture);

            var summaryImage = new Image
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The summary image lands in row 0 because no row is set on it.
            summaryImage.SetBinding(Image.SourceProperty, "CampaignData.CampaignSummaryImage");
            cardGrid.Children.Add(summaryImage);

            var detailsGrid = new Grid
            {
                Padding = new Thickness(5)
            };
            Grid.SetRow(detailsGrid, 1);
            // Row definitions with no height default to star, so the three rows share the details
            // grid's height equally.
            detailsGrid.RowDefinitions.Add(new RowDefinition());
            detailsGrid.RowDefinitions.Add(new RowDefinition());
            detailsGrid.RowDefinitions.Add(new RowDefinition());
            // The 90/10 star weights give the columns 90% and 10% of the width. Every child below
            // spans both columns.
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

            var nameLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 5),
                FontAttributes = FontAttributes.Bold,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize16"),
                TextColor = (Color)FindResource("DarkGreen"),
                VerticalOptions = LayoutOptions.Start
            };
            nameLabel.SetBinding(Label.TextProperty, "CampaignData.CampaignName");
            Grid.SetColumnSpan(nameLabel, 2);
            detailsGrid.Children.Add(nameLabel);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(5, 0, 5, 5),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
                TextColor = (Color)FindResource("DarkGreen"),
                VerticalOptions = LayoutOptions.Start
            };
            descriptionLabel.SetBinding(Label.TextProperty, "CampaignData.CampaignSummaryDescription");
            Grid.SetRow(descriptionLabel, 1);
            Grid.SetColumnSpan(descriptionLabel, 2);
            detailsGrid.Children.Add(descriptionLabel);

            var footerLayout = new AbsoluteLayout();
            Grid.SetRow(footerLayout, 2);
            Grid.SetColumnSpan(footerLayout, 2);

            var endDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1
            };
            // With PositionProportional, a 0.5 position centres the auto-sized stack horizontally
            // and vertically within the footer.
            AbsoluteLayout.SetLayoutBounds(endDateLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(endDateLayout, AbsoluteLayoutFlags.PositionProportional);
            // Visibility of the whole "active until" line is driven by CampaignEndDate through the
            // converter resource, independently of the date text bound further down.
            endDateLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CampaignData.CampaignEndDate", converter: (IValueConverter)FindResource("nullValueBoolConverter")));

            var activeUntilLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 5),
                FontSize = 15,
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
                TextColor = (Color)FindResource("DarkGreen")
            };
            // A dynamic resource lets the caption follow later changes to the ActiveUntilWithColon
            // entry.
            activeUntilLabel.SetDynamicResource(Label.TextProperty, "ActiveUntilWithColon");
            endDateLayout.Children.Add(activeUntilLabel);

            var endDateLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 5),
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                Opacity = 1,
                Style = (Style)FindResource("labelHeaderDarkGreenSize14"),
                TextColor = (Color)FindResource("DarkGreen")
            };
            endDateLabel.SetBinding(Label.TextProperty,
                new Binding("CampaignData.CampaignEndDate", converter: (IValueConverter)FindResource("dateConv")));
            endDateLayout.Children.Add(endDateLabel);

            footerLayout.Children.Add(endDateLayout);

            var completedIcon = new Label
            {
                Margin = new Thickness(5, 0, 0, 5),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)FindResource("solidFontAwesomeStyle"),
                Text = "\uF058",
                TextColor = Color.Green,
                VerticalOptions = LayoutOptions.Start
            };
            // The x position is proportional to the free space. With a 300-unit footer and a
            // 20-unit icon, x = (300 - 20) × 0.97 = 271.6, which keeps the icon near the right
            // edge.
            AbsoluteLayout.SetLayoutBounds(completedIcon, new Rectangle(0.97, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(completedIcon, AbsoluteLayoutFlags.PositionProportional);
            // The icon shows only while the bound IsComplete value is true.
            completedIcon.SetBinding(VisualElement.IsVisibleProperty, "IsComplete");
            footerLayout.Children.Add(completedIcon);

            detailsGrid.Children.Add(footerLayout);
            cardGrid.Children.Add(detailsGrid);

            cardView.Content = cardGrid;
            return cardView;
        }

        private static GridLength GetImageRowHeight()
        {
            // Phone and Tablet get fixed heights of 120 and 200 units. Every other idiom gets a
            // star row that takes the card's remaining height.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return new GridLength(120);
                case TargetIdiom.Tablet:
                    return new GridLength(200);
                default:
                    return GridLength.Star;
            }
        }

        /// <summary>
        /// Returns null when the key is missing from both dictionaries, and the callers' casts then
        /// decide what happens.
        /// </summary>
        private object FindResource(string key)
        {
            // The page's own resources are checked first, so a page entry overrides an application
            // entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
