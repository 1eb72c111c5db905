/*
 * Builds in code the visual tree for one observation type entry: a rounded, shadowed card with two
 * nested frames, a name label and a pair of selection icons whose visibility follows the item's
 * IsSelected value. LoadDataTemplate creates and wires the controls. It resolves every static
 * resource and markup value through GetStaticResource and ProvideValue. These give the extension a
 * service provider that names the control being set and the chain held in parentValues. That makes
 * parentValues a precondition: it must be set before LoadDataTemplate runs, because ProvideValue
 * reads its Length.
 */
using System;
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ReportSafetyConcernPage : BaseViewMasterDetail
    {
        private sealed partial class ObservationTypeTemplate
        {
            /// <summary>
            /// Objects above the new control in the tree; ProvideValue passes them after the target
            /// itself, so they must not be null whenever a resource is resolved.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns the root card; the item bindings carry no explicit source, so they read from
            /// whatever BindingContext the host later gives the card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var observationTypeView = new PancakeView
                {
                    Padding = 0,
                    HeightRequest = 35,
                    CornerRadius = new CornerRadius(5)
                };
                observationTypeView.Style = (Style)GetStaticResource("ShadowFrameStyle", observationTypeView, VisualElement.StyleProperty);

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The command is read from the nearest ContentPage ancestor's BindingContext
                // rather than from the item, while the item itself, bound with the dot path,
                // becomes the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ObservationTypeTappedCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                observationTypeView.GestureRecognizers.Add(tapGestureRecognizer);

                var outerFrame = new Frame
                {
                    Padding = 0,
                    HasShadow = false
                };
                // Both frames take their background from the item's Name through the same
                // converter, so the color depends on the type name rather than on selection.
                outerFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Name", converter: (IValueConverter)GetStaticResource("safetyObservationTypeToColor", outerFrame, null)));

                var innerFrame = new Frame
                {
                    Padding = 0
                };
                innerFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Name", converter: (IValueConverter)GetStaticResource("safetyObservationTypeToColor", innerFrame, null)));
                innerFrame.HasShadow = false;
                innerFrame.Margin = 2;

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                nameLabel.Style = (Style)GetStaticResource("InterMediumBaseFontLabel", nameLabel, VisualElement.StyleProperty);
                nameLabel.TextColor = (Color)GetStaticResource("MarineBlack", nameLabel, Label.TextColorProperty);
                nameLabel.Margin = new Thickness(20.0, 0.0, 0.0, 0.0);
                // The size varies by screen size class, for example 13 at the default size and 17
                // at extra large; the result is cast to double, so the extension must yield a
                // number for FontSizeProperty.
                nameLabel.FontSize = (double)ProvideValue(new OnScreenSize
                {
                    Small = "12",
                    ExtraSmall = "11",
                    DefaultSize = "13",
                    Medium = "14",
                    Large = "15",
                    ExtraLarge = "17"
                }, nameLabel, Label.FontSizeProperty);
                nameLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                contentLayout.Children.Add(nameLabel);

                var selectionLayout = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0.0, 0.0, 5.0, 0.0),
                    WidthRequest = 22
                };

                var selectedIcon = new Label
                {
                    FontSize = 18
                };
                selectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
                selectedIcon.HorizontalOptions = LayoutOptions.End;
                selectedIcon.Style = (Style)GetStaticResource("solidFontAwesomeStyle", selectedIcon, VisualElement.StyleProperty);
                selectedIcon.Text = "\uF058";
                selectedIcon.TextColor = (Color)GetStaticResource("SecondaryColor", selectedIcon, Label.TextColorProperty);
                selectedIcon.VerticalOptions = LayoutOptions.Center;
                selectionLayout.Children.Add(selectedIcon);

                var unselectedIcon = new Label
                {
                    FontSize = 18
                };
                // Only one of the two icons shows at a time: the one above when IsSelected is
                // true, and this one, via the inversion converter, when it is false; they share
                // the same glyph and differ only in color.
                unselectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)GetStaticResource("booleanInversionConverter", unselectedIcon, null)));
                unselectedIcon.HorizontalOptions = LayoutOptions.End;
                unselectedIcon.Style = (Style)GetStaticResource("solidFontAwesomeStyle", unselectedIcon, VisualElement.StyleProperty);
                unselectedIcon.Text = "\uF058";
                unselectedIcon.TextColor = Color.LightGray;
                unselectedIcon.VerticalOptions = LayoutOptions.Center;
                selectionLayout.Children.Add(unselectedIcon);

                // The selection column sits to the right of the name inside the horizontal row,
                // and the row is then wrapped inner frame, outer frame, card.
                contentLayout.Children.Add(selectionLayout);
                innerFrame.Content = contentLayout;
                outerFrame.Content = innerFrame;
                observationTypeView.Content = outerFrame;
                return observationTypeView;
            }

            /// <summary>
            /// Resolves a resource by key through the same service path as the other markup
            /// extensions; targetProperty is null for the converters, which are not assigned to a
            /// bindable property.
            /// </summary>
            private object GetStaticResource(string key, object target, object targetProperty)
            {
                return ProvideValue(new StaticResourceExtension { Key = key }, target, targetProperty);
            }

            private object ProvideValue(IMarkupExtension extension, object target, object targetProperty)
            {
                // The array is one longer than parentValues: slot 0 holds the target and the
                // parents follow, so two parents give [target, p0, p1].
                var objectAndParents = new object[parentValues.Length + 1];
                objectAndParents[0] = target;
                Array.Copy(parentValues, 0, objectAndParents, 1, parentValues.Length);
                var serviceProvider = new XamlServiceProvider();
                // Only the value target service is registered, carrying the object chain and the
                // property being set, with no further services available to the extension.
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(objectAndParents, targetProperty, null));
                return extension.ProvideValue(serviceProvider);
            }
        }
    }
}
