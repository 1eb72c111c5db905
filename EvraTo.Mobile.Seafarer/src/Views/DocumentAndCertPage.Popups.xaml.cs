/*
 * Shows a filter or sort panel in a shared popup on the seafarer document and certificate page,
 * and builds the sort panel in code. The toolbar handlers choose a data template for the popup and
 * then open it, and the OK and Cancel buttons both close it again. Styles and colours for the
 * coded panel come from FindStaticResource, which checks the page's resources before the
 * application's. The sort panel's spinner and OK button bind to SortOptionList, SelectedSortOption
 * and SortSelectCommand on whatever binding context the panel inherits. The two nested loader
 * classes hold a reference back to the page and hand template creation to it.
 */
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Primitives;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentAndCertPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Set once, in the constructor. The parameterless constructor stores 0.
        /// </summary>
        readonly int seafarerID;

        private DocumentAndCertPage DocumentAndCert;

        private RadPopup PopupView;

        /// <summary>
        /// The constructor the navigation container uses.
        /// </summary>
        public DocumentAndCertPage() : this(0)
        {
        }

        public DocumentAndCertPage(int seafarerid)
        {
            InitializeComponent();
            seafarerID = seafarerid;
        }

        object FindStaticResource(string key)
        {
            // A key on the page wins over the same key at application level. TryGetValue avoids an
            // exception when the page lacks the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The fallback uses the indexer, so a key found in neither dictionary throws
            // KeyNotFoundException.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The filter and sort icons open the popup with their panel; OK and Cancel close it.
        /// </summary>
        private void FilterItem_Clicked(object sender, System.EventArgs e)
        {
            // Unlike FindStaticResource, this reads only the page's own resources. The template is
            // set before IsOpen, so the popup opens already showing the chosen panel.
            PopupView.ContentTemplate = (DataTemplate)Resources["FilterTemplate"];
            PopupView.IsOpen = true;
        }

        private void SortItem_Clicked(object sender, System.EventArgs e)
        {
            PopupView.ContentTemplate = (DataTemplate)Resources["SortTemplate"];
            PopupView.IsOpen = true;
        }

        private void CloseFilter_Clicked(object sender, System.EventArgs e)
        {
            PopupView.IsOpen = false;
        }

        /// <summary>
        /// Wraps the page so that each call to LoadDataTemplate builds a fresh sort panel through
        /// CreateSortFilterTemplate.
        /// </summary>
        private sealed class SortTemplateLoader
        {
            internal object[] parentValues;

            internal DocumentAndCertPage root;

            internal object LoadDataTemplate() => root.CreateSortFilterTemplate();
        }

        /// <summary>
        /// Works the same way as SortTemplateLoader but forwards to the page's own
        /// LoadDataTemplate.
        /// </summary>
        private sealed class DocumentTemplateLoader
        {
            internal object[] parentValues;

            internal DocumentAndCertPage root;

            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        View CreateSortFilterTemplate()
        {
            var border = new RadBorder
            {
                Padding = new Thickness(10, 5),
                BackgroundColor = Color.White,
                CornerRadius = new Thickness(8),
                WidthRequest = 200
            };

            var filterStack = new StackLayout();

            var headerLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16")
            };
            // Bound as a dynamic resource, so the header text updates if the "Orderby" resource is
            // replaced while the page is shown.
            headerLabel.SetDynamicResource(Label.TextProperty, "Orderby");
            filterStack.Children.Add(headerLabel);

            filterStack.Children.Add(new BoxView { Style = (Style)FindStaticResource("DividerBoxviewDarkStyle") });

            var filterRadSpinner = new RadSpinner { StyleId = "FilterRadSpinner" };
            filterRadSpinner.SetBinding(RadSpinner.ItemsSourceProperty, "SortOptionList");
            // TwoWay writes the spinner's choice straight back to SelectedSortOption as it
            // changes, before OK is pressed.
            filterRadSpinner.SetBinding(RadSpinner.SelectedItemProperty, "SelectedSortOption", BindingMode.TwoWay);
            filterStack.Children.Add(filterRadSpinner);

            filterStack.Children.Add(new BoxView { Style = (Style)FindStaticResource("DividerBoxviewDarkStyle") });

            // The row is horizontal, and the OK button's EndAndExpand takes the spare width, so
            // both buttons sit at the right edge.
            var buttonStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 1,
                VerticalOptions = LayoutOptions.End
            };

            var okButton = new Button
            {
                Style = (Style)FindStaticResource("BaseButtonsStyle"),
                BackgroundColor = Color.Transparent,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = (Color)FindStaticResource("MarineBlack"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80
            };
            okButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            okButton.SetDynamicResource(Button.TextProperty, "ButtonOk");
            // OK both closes the popup through this handler and runs SortSelectCommand through the
            // binding below.
            okButton.Clicked += CloseFilter_Clicked;
            okButton.SetBinding(Button.CommandProperty, "SortSelectCommand");
            buttonStack.Children.Add(okButton);

            var cancelButton = new Button
            {
                Style = (Style)FindStaticResource("BaseButtonsStyle"),
                BackgroundColor = Color.Transparent,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.End,
                TextColor = (Color)FindStaticResource("MarineBlack"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80
            };
            cancelButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            cancelButton.SetDynamicResource(Button.TextProperty, "CancelText");
            // Cancel has no command bound, so it only closes the popup.
            cancelButton.Clicked += CloseFilter_Clicked;
            buttonStack.Children.Add(cancelButton);

            filterStack.Children.Add(buttonStack);
            border.Content = filterStack;
            // The rounded border is the root view that the popup's template content returns.
            return border;
        }
    }
}
