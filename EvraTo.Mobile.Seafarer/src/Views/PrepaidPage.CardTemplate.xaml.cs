/*
 * Builds, in code, the list cell for one prepaid card: an image, a hint line, a two-column grid
 * that pairs captions with card values, and a link that opens companion cards, all inside a styled
 * PancakeView frame. Data bindings resolve against the cell's BindingContext, the card item,
 * except the link's command, which comes from the BindingContext of the element named "MyCard".
 * Styles, colours and converters are fetched through FindResource, and the named element through
 * FindReference. Both walk parentValues, so that field must be set before LoadDataTemplate is
 * called, or the foreach loops throw NullReferenceException.
 */
using System;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PrepaidPage : BaseViewMasterDetail
    {
        private sealed partial class PrepaidCardTemplate
        {
            /// <summary>
            /// Ordered chain of ancestors searched for resources and named elements. The first
            /// match wins, so earlier entries shadow later ones.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var cardImage = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 200d,
                    Margin = new Thickness(15d, 10d, 0d, 0d)
                };
                // When CardImage is null, the source falls back to the string "N/A". Visibility is
                // bound separately, through the converter, on the same property.
                cardImage.SetBinding(Image.SourceProperty, new Binding("CardImage") { TargetNullValue = "N/A" });
                cardImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("CardImage", converter: (IValueConverter)FindResource("nulltoboolconverter")));

                var cardIdHint = new Label
                {
                    Margin = new Thickness(15d, 0d, 5d, 0d),
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack"),
                    FontAttributes = FontAttributes.Italic
                };
                cardIdHint.SetBinding(Label.TextProperty,
                    new Binding("BankName", stringFormat: "Below is the Card Id you will use to log into your {0:N} account"));
                // Visibility is driven by the item's IsActive value passed through the converter
                // looked up under "stringtoboolconverter".
                cardIdHint.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsActive", converter: (IValueConverter)FindResource("stringtoboolconverter")));

                var captions = new StackLayout
                {
                    Margin = new Thickness(15d, 10d, 0d, 10d)
                };
                // The column is set before the grid adds the child. Column 0 is the 40-star
                // caption column.
                Grid.SetColumn(captions, 0);
                // Captions and values are matched by position: the first caption pairs with
                // UniqueCardIdentifier, the second with ClientName, the third with BankName.
                // Reordering one stack without the other mismatches them.
                captions.Children.Add(CreateCaptionLabel("CardId"));
                captions.Children.Add(CreateCaptionLabel("ClientName"));
                captions.Children.Add(CreateCaptionLabel("BankName"));

                var values = new StackLayout
                {
                    Margin = new Thickness(0d, 10d, 0d, 10d)
                };
                Grid.SetColumn(values, 1);
                values.Children.Add(CreateValueLabel("UniqueCardIdentifier"));
                values.Children.Add(CreateValueLabel("ClientName"));
                values.Children.Add(CreateValueLabel("BankName"));

                // Star widths split the space 40:60. For example, a 300-unit-wide grid gives 120
                // units to captions and 180 to values.
                var cardDetails = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(40d, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(60d, GridUnitType.Star) }
                    }
                };
                cardDetails.Children.Add(captions);
                cardDetails.Children.Add(values);

                var companionCardLink = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16d,
                    Margin = new Thickness(0d, 0d, 10d, 10d),
                    TextDecorations = TextDecorations.Underline,
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("tealBlue")
                };
                companionCardLink.SetBinding(Label.TextProperty,
                    new Binding("TotalCompanionCard", stringFormat: "View Companion Card ({0}) >>"));
                companionCardLink.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasCompanionCard"));

                var companionCardTap = new TapGestureRecognizer();
                // The command is read from the BindingContext of the element named "MyCard",
                // usually the page's view model, because the cell's own context is the card item.
                // FindReference throws if that name is not found.
                companionCardTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToCampanionCardCommand", source: FindReference("MyCard")));
                // The path "." passes the whole card item as the command parameter.
                companionCardTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                companionCardLink.GestureRecognizers.Add(companionCardTap);

                var cardContent = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                cardContent.Children.Add(cardImage);
                cardContent.Children.Add(cardIdHint);
                cardContent.Children.Add(cardDetails);
                cardContent.Children.Add(companionCardLink);

                var cardFrame = new PancakeView
                {
                    Style = (Style)FindResource("PrepaidCardFrame"),
                    Content = cardContent
                };

                var container = new StackLayout();
                container.Children.Add(cardFrame);

                // Returned as object. Callers must cast it back to ViewCell.
                return new ViewCell { View = container };
            }

            /// <summary>
            /// The caption text is set as a dynamic resource keyed by textResourceKey, so it is
            /// looked up at runtime and follows later changes to that resource instead of binding
            /// to the item.
            /// </summary>
            private Label CreateCaptionLabel(string textResourceKey)
            {
                var label = new Label
                {
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack")
                };
                label.SetDynamicResource(Label.TextProperty, textResourceKey);
                return label;
            }

            private Label CreateValueLabel(string path)
            {
                var label = new Label
                {
                    Style = (Style)FindResource("InterMediumBaseFontLabel"),
                    TextColor = (Color)FindResource("MarineBlack")
                };
                label.SetBinding(Label.TextProperty, new Binding(path));
                // Font attributes follow IsActive through the converter found under
                // "stringtofontconverter", so active and inactive cards can render their values
                // differently.
                label.SetBinding(Label.FontAttributesProperty,
                    new Binding("IsActive", converter: (IValueConverter)FindResource("stringtofontconverter")));
                return label;
            }

            /// <summary>
            /// The lookup goes through each VisualElement in parentValues first, then application
            /// resources. For example, a key defined both on the page and in the app resolves to
            /// the page's value. Entries that are not VisualElements are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Application resources are consulted only when an application instance exists.
                // Otherwise the lookup falls through to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new ArgumentException($"StaticResource not found for key {key}", nameof(key));
            }

            private object FindReference(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is Element element)
                    {
                        // FindByName searches each element's name scope in turn. The first
                        // non-null result is returned.
                        var found = element.FindByName<object>(name);
                        if (found != null)
                            return found;
                    }
                }

                throw new ArgumentException($"Can not find the object referenced by {name}", nameof(name));
            }
        }
    }
}
