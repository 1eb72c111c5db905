/*
 * Builds the content of a filter popup as a visual tree: a rounded white border containing a
 * header, a spinner for choosing a filter option, and OK and Cancel buttons. The spinner and the
 * OK button get their data through bindings whose paths resolve against the inherited binding
 * context, while the click handler comes from the owning page held in root. Styles, colours and
 * text are found by key, first in that page's resources and then in the application's.
 */
namespace EvraTo.Mobile.Seafarer.Views {
    using Telerik.XamarinForms.DataControls;
    using Telerik.XamarinForms.Primitives;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class DocumentAndCertPage : BaseViewMasterDetail {

        private sealed partial class FilterTemplateLoader {

            internal object[] parentValues;

            /// <summary>
            /// Owning page; it must be set before LoadDataTemplate runs, because wiring the button
            /// clicks dereferences it, whereas FindResource tolerates null.
            /// </summary>
            internal DocumentAndCertPage root;

            /// <summary>
            /// Creates a fresh tree on each call, so every use of the template gets its own
            /// controls and name scope.
            /// </summary>
            internal object LoadDataTemplate() {
                RadBorder RadBorder1 = new RadBorder();
                NameScope RadBorder1_nameScope = new NameScope();
                // Gives this tree its own name scope so the spinner's name is registered here
                // rather than in the page's scope.
                NameScope.SetNameScope(RadBorder1, RadBorder1_nameScope);

                RadSpinner FilterRadSpinner = new RadSpinner();
                ((INameScope)RadBorder1_nameScope).RegisterName("FilterRadSpinner", FilterRadSpinner);
                // Uses the registered name as the StyleId only when none is already set.
                if (FilterRadSpinner.StyleId == null) FilterRadSpinner.StyleId = "FilterRadSpinner";

                // Horizontal padding 10 and vertical padding 5; the Thickness(8) corner radius
                // rounds all four corners by 8.
                RadBorder1.Padding = new Thickness(10, 5);
                RadBorder1.BackgroundColor = Color.White;
                RadBorder1.CornerRadius = new Thickness(8);
                RadBorder1.WidthRequest = 200;

                StackLayout StackLayout8 = new StackLayout();

                Label Label4 = new Label();
                Label4.Margin = new Thickness(0, 10, 0, 0);
                Label4.HorizontalOptions = LayoutOptions.Center;
                Label4.Style = (Style)FindResource("labelHeaderDarkGreenSize16");
                // A dynamic resource keeps the label text following later changes to the
                // "Filterby" resource.
                Label4.SetDynamicResource(Label.TextProperty, "Filterby");
                StackLayout8.Children.Add(Label4);

                BoxView BoxView21 = new BoxView();
                BoxView21.Style = (Style)FindResource("DividerBoxviewDarkStyle");
                StackLayout8.Children.Add(BoxView21);

                FilterRadSpinner.SetBinding(RadSpinner.ItemsSourceProperty, "FilterOptionList");
                // TwoWay pushes the user's pick back to SelectedFilterOption and also moves the
                // spinner when that property changes.
                FilterRadSpinner.SetBinding(RadSpinner.SelectedItemProperty, "SelectedFilterOption", BindingMode.TwoWay);
                StackLayout8.Children.Add(FilterRadSpinner);

                BoxView BoxView22 = new BoxView();
                BoxView22.Style = (Style)FindResource("DividerBoxviewDarkStyle");
                StackLayout8.Children.Add(BoxView22);

                StackLayout StackLayout9 = new StackLayout();
                StackLayout9.Margin = new Thickness(0);
                StackLayout9.Padding = new Thickness(0);
                StackLayout9.HorizontalOptions = LayoutOptions.FillAndExpand;
                StackLayout9.Orientation = StackOrientation.Horizontal;
                StackLayout9.Spacing = 1;
                StackLayout9.VerticalOptions = LayoutOptions.End;

                Button CloseFilter = new Button();
                CloseFilter.Style = (Style)FindResource("BaseButtonsStyle");
                CloseFilter.BackgroundColor = Color.Transparent;
                CloseFilter.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
                // Both the Clicked event and the bound FilterSelectCommand fire on tap, so OK
                // closes the popup and runs the command.
                CloseFilter.Clicked += root.CloseFilter_Clicked;
                CloseFilter.SetBinding(Button.CommandProperty, "FilterSelectCommand");
                CloseFilter.FontSize = 13;
                CloseFilter.HorizontalOptions = LayoutOptions.EndAndExpand;
                CloseFilter.SetDynamicResource(Button.TextProperty, "ButtonOk");
                CloseFilter.TextColor = (Color)FindResource("MarineBlack");
                CloseFilter.VerticalOptions = LayoutOptions.Center;
                CloseFilter.WidthRequest = 80;
                StackLayout9.Children.Add(CloseFilter);

                Button NextFilter = new Button();
                NextFilter.Style = (Style)FindResource("BaseButtonsStyle");
                NextFilter.BackgroundColor = Color.Transparent;
                NextFilter.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
                // Cancel shares the page's close handler but has no command binding, so it closes
                // without running FilterSelectCommand.
                NextFilter.Clicked += root.CloseFilter_Clicked;
                NextFilter.FontSize = 13;
                NextFilter.HorizontalOptions = LayoutOptions.End;
                NextFilter.SetDynamicResource(Button.TextProperty, "CancelText");
                NextFilter.TextColor = (Color)FindResource("MarineBlack");
                NextFilter.VerticalOptions = LayoutOptions.Center;
                NextFilter.WidthRequest = 80;
                StackLayout9.Children.Add(NextFilter);

                StackLayout8.Children.Add(StackLayout9);
                RadBorder1.Content = StackLayout8;
                return RadBorder1;
            }

            /// <summary>
            /// Page resources win over application resources when both define the same key.
            /// </summary>
            private object FindResource(string key) {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value))
                    return value;
                // Yields null when there is no current application; the Color casts for the button
                // text then fail, because unboxing null into a value type throws.
                return Application.Current?.Resources[key];
            }
        }
    }
}
