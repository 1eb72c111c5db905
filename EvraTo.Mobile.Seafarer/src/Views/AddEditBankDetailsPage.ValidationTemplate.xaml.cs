/*
 * Builds, in code, the row template for the bank-details validation list. Each row is a ViewCell
 * holding a cross icon, a check icon and a message label, all bound to the row's
 * IsValidationSuccess and Message. Colours and the converter are looked up by key through
 * GetResource, which searches parent elements before the application's resources.
 */
namespace EvraTo.Mobile.Seafarer.Views
{
    using EvraTo.Mobile.Seafarer.CustomControls;
    using Xamarin.CommunityToolkit.Markup;
    using Xamarin.Forms;

    public partial class AddEditBankDetailsPage
    {
        private sealed partial class ValidationTemplate
        {
            /// <summary>
            /// Returns a new ViewCell on each call, so every row gets its own controls. The two
            /// icons share one slot, and only one shows at a time: when IsValidationSuccess is
            /// false, the inversion converter makes the red cross visible; when it is true, the
            /// teal check is visible.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0,
                        Margin = new Thickness(0),
                        Children = {
                            new SvgIcon {
                                // The 12-unit right margin keeps a gap between whichever icon is
                                // visible and the message.
                                Margin = new Thickness(0, 0, 12, 0),
                                HeightRequest = 20,
                                Source = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Cross.svg",
                                WidthRequest = 18,
                                ColorValue = (Color)GetResource("TankerRed"),
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center
                            }.Bind(VisualElement.IsVisibleProperty, "IsValidationSuccess", converter: (IValueConverter)GetResource("booleanInversionConverter")),
                            new SvgIcon {
                                Margin = new Thickness(0, 0, 12, 0),
                                HeightRequest = 20,
                                Source = "resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Circle_Check.svg",
                                WidthRequest = 18,
                                ColorValue = (Color)GetResource("tealish"),
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center
                            }.Bind(VisualElement.IsVisibleProperty, "IsValidationSuccess"),
                            new Label {
                                Margin = new Thickness(0, 0, 6, 0),
                                VerticalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                TextColor = (Color)GetResource("MarineBlack"),
                                FontSize = 15,
                                MaxLines = 2,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }.Bind(Label.TextProperty, "Message")
                        }
                    }
                };
            }

            /// <summary>
            /// Resolves a resource key with local overrides taking priority.
            /// </summary>
            private object GetResource(string key)
            {
                if (parentValues != null)
                {
                    // The parents are checked in enumeration order and the first match is
                    // returned, so an earlier parent shadows later ones that use the same key.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                // This is the fallback when parentValues is null or no parent element defines the
                // key.
                return Application.Current.Resources[key];
            }
        }
    }
}
