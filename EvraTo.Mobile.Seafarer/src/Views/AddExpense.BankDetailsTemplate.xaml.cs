/*
 * Builds, in code, the row shown for one bank-details item in the add-expense page: a tappable row
 * with a selection marker on the left and a two-column grid of account and bank fields, followed
 * by a divider. LoadDataTemplate assembles the view tree, bound to the item's properties.
 * CreateSelectBankTap ties taps to a command found on the enclosing ContentPage's binding context.
 * CreateLabel and ScreenFontSize give every field label the same colour and a
 * screen-size-dependent font size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using EvraTo.Mobile.Seafarer.Extension;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AddExpense : BaseViewMasterDetail
    {
        private sealed partial class BankDetailsTemplate
        {
            internal object LoadDataTemplate()
            {
                var view = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                };
                // Attaches a fresh name scope to the root, so each generated row gets its own
                // scope rather than sharing one.
                NameScope.SetNameScope(view, new NameScope());
                // The whole row is tappable, not only the selector; each view gets its own
                // recognizer from a separate CreateSelectBankTap call.
                view.GestureRecognizers.Add(CreateSelectBankTap());

                var header = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                };

                var selector = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = 35,
                    WidthRequest = 35,
                };
                // The relative source climbs to the nearest ContentPage, so the binding reads the
                // page's view model instead of the row's bank item; the selector is hidden when
                // ExpenseHeaderItem.IsEnable is false.
                selector.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("BindingContext.ExpenseHeaderItem.IsEnable",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                selector.GestureRecognizers.Add(CreateSelectBankTap());

                // Glyph from the solid icon-font style, shown only while the item's
                // IsExpenseAccount is true.
                var accountIcon = new Label
                {
                    Margin = new Thickness(5),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Style = Application.Current.Resources["solidFontAwesomeStyle"] as Style,
                    FontSize = 22,
                    Text = "\uF14A",
                    TextColor = (Color)Application.Current.Resources["teal"],
                };
                accountIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpenseAccount"));
                selector.Children.Add(accountIcon);

                // Marker shown in place of the icon: a gray frame holding an inner frame inset by
                // a 2-unit margin, with fixed and minimum sizes of 18 so layout does not shrink
                // it.
                var emptyBox = new Frame
                {
                    WidthRequest = 18,
                    HeightRequest = 18,
                    MinimumHeightRequest = 18,
                    MinimumWidthRequest = 18,
                    HorizontalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0),
                    Margin = new Thickness(5),
                    BackgroundColor = Color.Gray,
                    HasShadow = false,
                    Content = new Frame
                    {
                        Margin = new Thickness(2),
                        HasShadow = false,
                        WidthRequest = 16,
                        HeightRequest = 16,
                    },
                };
                // Bound to the same IsExpenseAccount through the converter stored under
                // booleanInversionConverter; when that converter inverts the value, the icon and
                // this box are visible one at a time.
                emptyBox.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsExpenseAccount",
                        converter: Application.Current.Resources["booleanInversionConverter"] as IValueConverter));
                selector.Children.Add(emptyBox);
                header.Children.Add(selector);

                // Two star columns of equal weight split the remaining width in half, e.g. 300
                // units give 150 per column before margins.
                var details = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    },
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                var accountColumn = new StackLayout
                {
                    Margin = new Thickness(15, 0, 0, 0),
                };
                Grid.SetColumn(accountColumn, 0);

                var accountNoCaption = CreateLabel("InterMediumBaseFontLabel");
                accountNoCaption.Text = "Account No";
                accountColumn.Children.Add(accountNoCaption);

                var accountNo = CreateLabel("InterSemiBoldBaseFontLabel");
                accountNo.SetBinding(Label.TextProperty, "AccountNo");
                accountColumn.Children.Add(accountNo);

                // Unlike the fixed captions, the bank code captions come from the item's data, and
                // the top margin of 15 separates each code pair from the pair above.
                var bankCodeType1Caption = CreateLabel("InterMediumBaseFontLabel");
                bankCodeType1Caption.SetBinding(Label.TextProperty, "BankCodeType1Description");
                bankCodeType1Caption.Margin = new Thickness(0, 15, 0, 0);
                accountColumn.Children.Add(bankCodeType1Caption);

                var bankCodeType1 = CreateLabel("InterSemiBoldBaseFontLabel");
                bankCodeType1.SetBinding(Label.TextProperty, "BankCodeType1Value");
                accountColumn.Children.Add(bankCodeType1);

                details.Children.Add(accountColumn);

                var bankColumn = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                };
                Grid.SetColumn(bankColumn, 1);

                var bankNameCaption = CreateLabel("InterMediumBaseFontLabel");
                bankNameCaption.Text = "Bank Name";
                bankColumn.Children.Add(bankNameCaption);

                var bankName = CreateLabel("InterSemiBoldBaseFontLabel");
                bankName.SetBinding(Label.TextProperty, "BankName");
                bankColumn.Children.Add(bankName);

                var bankCodeType2Caption = CreateLabel("InterMediumBaseFontLabel");
                bankCodeType2Caption.SetBinding(Label.TextProperty, "BankCodeType2Description");
                bankCodeType2Caption.Margin = new Thickness(0, 15, 0, 0);
                bankColumn.Children.Add(bankCodeType2Caption);

                var bankCodeType2 = CreateLabel("InterSemiBoldBaseFontLabel");
                bankCodeType2.SetBinding(Label.TextProperty, "BankCodeType2Value");
                bankColumn.Children.Add(bankCodeType2);

                details.Children.Add(bankColumn);

                header.Children.Add(details);
                view.Children.Add(header);

                // Divider appended below the header so consecutive rows are visually separated.
                view.Children.Add(new BoxView
                {
                    Style = Application.Current.Resources["DividerBoxviewDarkStyle"] as Style,
                    Margin = new Thickness(0, 0, 0, 0),
                });

                return view;
            }

            /// <summary>
            /// Builds a tap recognizer whose command is SelectBankDetailsCommand on the page's
            /// binding context and whose parameter, bound with ".", is the row's own binding
            /// context, so the command receives the tapped bank item.
            /// </summary>
            private static TapGestureRecognizer CreateSelectBankTap()
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectBankDetailsCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }

            /// <summary>
            /// Because values set directly on a property take precedence over style setters, the
            /// FontSize and TextColor assigned here win over any the style defines, whatever the
            /// order of assignment.
            /// </summary>
            private static Label CreateLabel(string styleKey)
            {
                var label = new Label();
                label.FontSize = ScreenFontSize(label);
                label.Style = Application.Current.Resources[styleKey] as Style;
                label.TextColor = (Color)Application.Current.Resources["MarineBlack"];
                return label;
            }

            /// <summary>
            /// Resolves a font size for target by invoking the OnScreenSize markup extension by
            /// hand, with per-size-category values given as strings.
            /// </summary>
            private static double ScreenFontSize(BindableObject target)
            {
                var size = new OnScreenSize
                {
                    Small = "11",
                    ExtraSmall = "10",
                    DefaultSize = "13",
                    Medium = "14",
                    Large = "15",
                    ExtraLarge = "18",
                };
                // The service provider reports target and Label.FontSizeProperty as the value
                // target, standing in for the context XAML parsing would supply.
                var services = new XamlServiceProvider();
                services.Add(typeof(IProvideValueTarget),
                    new SimpleValueTargetProvider(new object[] { target }, Label.FontSizeProperty, null));
                // The cast requires ProvideValue to return a boxed double; any other result type
                // throws InvalidCastException.
                return (double)((IMarkupExtension)size).ProvideValue(services);
            }
        }
    }
}
