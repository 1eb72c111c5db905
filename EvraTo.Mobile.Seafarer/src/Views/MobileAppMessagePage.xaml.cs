/*
 * Builds a data template for an end-of-list footer: a centred label inside a stack layout that
 * starts hidden. The label's style and colour are looked up by key, first in the page's resources
 * and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class MobileAppMessagePage : BaseViewMasterDetail
    {
        private DataTemplate CreateEndOfListTemplate()
        {
            return new DataTemplate(() =>
            {
                var endOfListLabel = new Label
                {
                    Style = (Style)FindPageResource("InterSemiBoldBaseFontLabel"),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The text is bound to the "ThatsAll" resource key instead of being set once, so
                // it follows later changes to that resource entry.
                endOfListLabel.SetDynamicResource(Label.TextProperty, "ThatsAll");
                endOfListLabel.TextColor = (Color)FindPageResource("DarkGreen");

                var endOfListLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false
                };
                endOfListLayout.Children.Add(endOfListLabel);
                return endOfListLayout;
            });
        }

        private object FindPageResource(string key)
        {
            // Page resources win over application ones, so a page-level "DarkGreen" entry
            // overrides an application-level one.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // Reached when neither dictionary is present or neither holds the key.
            return null;
        }
    }
}
