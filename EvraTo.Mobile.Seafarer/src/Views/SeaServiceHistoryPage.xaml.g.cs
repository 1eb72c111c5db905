using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views {
    public partial class SeaServiceHistoryPage : global::EvraTo.Mobile.Seafarer.Views.BaseView {
        private sealed partial class ServiceHistoryTemplate {
            internal object LoadDataTemplate() {
                var card = new global::Xamarin.Forms.PancakeView.PancakeView {
                    Margin = new Thickness(5),
                    Style = (Style)FindResource("ShadowFrameStyle"),
                    VerticalOptions = LayoutOptions.Center,
                };

                var content = new StackLayout {
                    Margin = new Thickness(10, 0, 5, 0),
                    Padding = new Thickness(20, 0, 0, 10),
                };

                var title = new Label {
                    Margin = new Thickness(-15, 0, 0, 0),
                    AutomationId = "SeaServiceHistoryTitle",
                    Style = (Style)FindResource("pageTitleTealColor"),
                };
                title.SetDynamicResource(Label.TextProperty, "ServiceHistory");
                content.Children.Add(title);

                var noInfoLabel = new Label {
                    Margin = new Thickness(0, 10, 0, 0),
                    AutomationId = "NoInfoLabel",
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                noInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPageInformationAvailable"));
                noInfoLabel.Style = (Style)FindResource("labelHeaderDarkGreenSize16");
                noInfoLabel.SetDynamicResource(Label.TextProperty, "SeaHistoryNoInfoMsg");
                content.Children.Add(noInfoLabel);

                var details = new StackLayout();
                details.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPageInformationAvailable", converter: (IValueConverter)FindResource("booleanInversionConv")));

                var rankRow = new StackLayout {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };
                rankRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("SeaServiceSummary.ExperienceAtCurrentRankInMonths", converter: (IValueConverter)FindResource("StringToBoolConv")));
                rankRow.Orientation = StackOrientation.Horizontal;

                var rankCaption = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize16"),
                };
                rankCaption.SetDynamicResource(Label.TextProperty, "TimeInRank");
                rankCaption.VerticalOptions = LayoutOptions.Center;
                rankRow.Children.Add(rankCaption);

                var rankValue = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize18"),
                };
                rankValue.SetBinding(Label.TextProperty, new Binding("SeaServiceSummary.ExperienceAtCurrentRankInMonths", converter: (IValueConverter)FindResource("dayToSummaryConverter")));
                rankValue.VerticalOptions = LayoutOptions.Center;
                rankRow.Children.Add(rankValue);
                details.Children.Add(rankRow);

                var totalRow = new StackLayout();
                totalRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("SeaServiceSummary.TotalSolmelixSeatimeInMonths", converter: (IValueConverter)FindResource("StringToBoolConv")));
                totalRow.Orientation = StackOrientation.Horizontal;

                var totalCaption = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize16"),
                };
                totalCaption.SetDynamicResource(Label.TextProperty, "TotalExperience");
                totalCaption.VerticalOptions = LayoutOptions.Center;
                totalRow.Children.Add(totalCaption);

                var totalValue = new Label {
                    HorizontalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("labelHeaderDarkGreenSize18"),
                };
                totalValue.SetBinding(Label.TextProperty, new Binding("SeaServiceSummary.TotalSolmelixSeatimeInMonths", converter: (IValueConverter)FindResource("dayToSummaryConverter")));
                totalValue.VerticalOptions = LayoutOptions.Center;
                totalRow.Children.Add(totalValue);
                details.Children.Add(totalRow);

                content.Children.Add(details);
                card.Content = content;
                return card;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
