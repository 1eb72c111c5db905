/*
 * Builds, in code, the view for one appraisal question: a white shadowed card inside a stretching
 * stack, holding a description label, a "Rating" caption beside its bound value, and a comment
 * label. The bindings name no source, so they read Description, Rating and Comment from the
 * BindingContext the view inherits. Styles, colors and the visibility converter come from
 * FindResource, which searches parentValues in order before falling back to the application's
 * resources. Font sizes come from ProvideFontSize, which passes six size strings to an
 * OnScreenSize markup extension aimed at the label's FontSize property.
 */
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views {
    public partial class AppraisalDetailsPage : BaseViewMasterDetail {
        private sealed partial class SectionTemplate {
            internal sealed partial class QuestionTemplate {
                /// <summary>
                /// Each call builds and returns a new tree, typed as object, with the outer stack
                /// as its root.
                /// </summary>
                internal object LoadDataTemplate() {
                    var root = new StackLayout ();
                    root.HorizontalOptions = LayoutOptions.FillAndExpand;
                    root.VerticalOptions = LayoutOptions.FillAndExpand;
                    root.Margin = new Thickness (0, 0, 0, 0);
                    root.Padding = new Thickness (0);

                    var card = new Xamarin.Forms.PancakeView.PancakeView ();
                    card.BackgroundColor = Color.White;
                    // Only iOS gets side and top margins here and 25 units of top padding below;
                    // every other platform gets zero on all sides.
                    card.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness (15, 20, 15, 0) : new Thickness (0, 0, 0, 0);
                    card.Padding = Device.RuntimePlatform == Device.iOS ? new Thickness (0, 25, 0, 0) : new Thickness (0, 0, 0, 0);
                    // If "ShadowFrameStyle" is found nowhere, FindResource returns null and the
                    // card's style is set to null.
                    card.Style = FindResource<Style> ("ShadowFrameStyle");
                    card.HorizontalOptions = LayoutOptions.FillAndExpand;
                    card.VerticalOptions = LayoutOptions.FillAndExpand;

                    var content = new StackLayout ();
                    content.Spacing = 0;
                    content.Margin = new Thickness (20, 12, 20, 0);
                    content.Padding = new Thickness (0);
                    content.Orientation = StackOrientation.Vertical;

                    var descriptionLabel = new Label ();
                    descriptionLabel.SetBinding (Label.TextProperty, new Binding ("Description"));
                    // Text and visibility bind the same Description path; the label is visible
                    // according to whatever nullValueConverter returns for that value.
                    descriptionLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Description", converter: FindResource<IValueConverter> ("nullValueConverter")));
                    descriptionLabel.Style = FindResource<Style> ("BaseLabelBoldStyle");
                    descriptionLabel.Margin = new Thickness (0, 0, 0, 10);
                    descriptionLabel.FontSize = ProvideFontSize (descriptionLabel, "12", "13", "14", "15", "16", "17");
                    content.Children.Add (descriptionLabel);

                    var ratingRow = new StackLayout ();
                    ratingRow.Orientation = StackOrientation.Horizontal;
                    ratingRow.Spacing = 10;
                    ratingRow.HorizontalOptions = LayoutOptions.FillAndExpand;
                    // Visibility is set on the whole row, so the caption and the rating value show
                    // or hide together, driven by Rating.
                    ratingRow.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Rating", converter: FindResource<IValueConverter> ("nullValueConverter")));

                    var ratingCaption = new Label ();
                    // The caption text is fixed; only the value label next to it is bound.
                    ratingCaption.Text = "Rating";
                    ratingCaption.Style = FindResource<Style> ("InterMediumBaseFontLabel");
                    ratingCaption.TextColor = FindResource<Color> ("MarineBlack");
                    // The sizes run from extraSmall to extraLarge. Here small and default are both
                    // "13" (12, 13, 13, 14, 15, 16), while the other labels use 12 through 17.
                    ratingCaption.FontSize = ProvideFontSize (ratingCaption, "12", "13", "13", "14", "15", "16");
                    ratingRow.Children.Add (ratingCaption);

                    var ratingValue = new Label ();
                    ratingValue.SetBinding (Label.TextProperty, new Binding ("Rating"));
                    ratingValue.Margin = new Thickness (0, 0, 0, 10);
                    ratingValue.Style = FindResource<Style> ("BaseLabelBoldStyle");
                    // This color is a fixed RGB value rather than a looked-up resource, unlike the
                    // other text colors.
                    ratingValue.TextColor = Color.FromRgb (101, 55, 175);
                    ratingValue.FontSize = ProvideFontSize (ratingValue, "12", "13", "14", "15", "16", "17");
                    ratingRow.Children.Add (ratingValue);
                    content.Children.Add (ratingRow);

                    var commentLabel = new Label ();
                    commentLabel.SetBinding (Label.TextProperty, new Binding ("Comment"));
                    commentLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Comment", converter: FindResource<IValueConverter> ("nullValueConverter")));
                    commentLabel.Margin = new Thickness (0, 0, 0, 14);
                    commentLabel.Style = FindResource<Style> ("InterMediumBaseFontLabel");
                    commentLabel.TextColor = FindResource<Color> ("MarineBlack");
                    commentLabel.FontSize = ProvideFontSize (commentLabel, "12", "13", "14", "15", "16", "17");
                    content.Children.Add (commentLabel);

                    // The card's single child is the vertical content stack.
                    card.Content = content;
                    root.Children.Add (card);
                    return root;
                }

                /// <summary>
                /// Resolves a key from the first match in parentValues, checking only items that
                /// are VisualElements with a non-null Resources dictionary. It then tries
                /// Application.Current's resources, and otherwise returns default(T), which is null
                /// for Style and IValueConverter. A stored value of another type makes the cast
                /// throw InvalidCastException.
                /// </summary>
                private T FindResource<T> (string key) {
                    foreach (var value in parentValues) {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var found))
                            return (T)found;
                    }
                    if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var appValue))
                        return (T)appValue;
                    return default (T);
                }

                /// <summary>
                /// Argument order matters: callers pass six strings from extraSmall to extraLarge.
                /// For example, "12".."17" sets ExtraSmall to "12" and ExtraLarge to "17".
                /// </summary>
                private static double ProvideFontSize (Label target, string extraSmall, string small, string defaultSize, string medium, string large, string extraLarge) {
                    var sizes = new OnScreenSize ();
                    sizes.Small = small;
                    sizes.ExtraSmall = extraSmall;
                    sizes.DefaultSize = defaultSize;
                    sizes.Medium = medium;
                    sizes.Large = large;
                    sizes.ExtraLarge = extraLarge;
                    // The provider tells the extension that its target object is this Label and
                    // its target property is Label.FontSizeProperty; no name scope is supplied.
                    var serviceProvider = new XamlServiceProvider ();
                    serviceProvider.Add (typeof (IProvideValueTarget), new SimpleValueTargetProvider (new object[] { target }, Label.FontSizeProperty, (INameScope)null));
                    // The extension's result is unboxed as double, so any other return type throws
                    // here.
                    return (double)((IMarkupExtension)sizes).ProvideValue (serviceProvider);
                }
            }
        }
    }
}
