/*
 * Builds the payslip page in code: it registers converters, a style and a template selector as
 * page resources, then stacks the message labels, list, navigation bar and overlays in one grid
 * bound to the view model.
 */
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.DataTemplate_Selector;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PayslipPage : BaseViewMasterDetail
    {
        private PayslipPage Payslip;

        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("Payslip", this);
            if (StyleId == null)
                StyleId = "Payslip";
            Payslip = this;

            var resources = new ResourceDictionary();
            Resources = resources;

            var stringToBoolConv = new StringToBoolConverter();
            var booleanInversionConv = new BooleanInversionConverter();
            resources.Add("StringToBoolConv", stringToBoolConv);
            resources.Add("booleanInversionConv", booleanInversionConv);

            var clickHereLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)FindStaticResource("labelHeaderDarkGreenSize16")
            };
            clickHereLabelStyle.Setters.Add(new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline });
            clickHereLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("ClickHereLabelStyle", clickHereLabelStyle);

            var vesselDataTemplate = new DataTemplate(LoadDataTemplate);
            resources.Add("VesselDataTemplate", vesselDataTemplate);

            var fileDataTemplate = new DataTemplate(LoadPayslipItemTemplate);
            resources.Add("FileDataTemplate", fileDataTemplate);

            var payslipTemplateSelector = new PayslipTemplateSelector
            {
                FileTemplate = fileDataTemplate,
                VesselTemplate = vesselDataTemplate
            };
            resources.Add("payslipTemplateSelector", payslipTemplateSelector);

            AutomationId = "Payslip";

            // Title bar
            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("60*,40*"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(40, 0, 0, 0)
                    : Device.Idiom == TargetIdiom.Tablet
                        ? new Thickness(200, 0, 0, 0)
                        : default(Thickness),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "Payslip");
            titleGrid.Children.Add(titleLabel);

            var titleButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            Grid.SetColumn(titleButtons, 1);

            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "PayslipPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = (string)FindStaticResource("FontAwesomeSolidFontFamily"),
                    Glyph = "\uF05A",
                    Size = 20,
                    Color = Color.FromHex("#848484")
                }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, new Binding("SeafarerHelpPageCommand"));
            titleButtons.Children.Add(helpButton);
            titleGrid.Children.Add(titleButtons);

            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var pageLayout = new Grid
            {
                AutomationId = "PageLayout",
                Style = (Style)FindStaticResource("pageLayout")
            };

            var contentLayout = new StackLayout
            {
                AutomationId = "PageLayout",
                Style = (Style)FindStaticResource("mainLayout")
            };

            var messageLayout = new StackLayout
            {
                Margin = new Thickness(20, 10),
                Padding = new Thickness(0, 0, 20, 0),
                AutomationId = "MainLayout",
                Style = (Style)FindStaticResource("mainLayout")
            };

            var noInfoLabel = new Label
            {
                AutomationId = "NoInfoLabel",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16")
            };
            noInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PayslipNotAvailable"));
            noInfoLabel.SetDynamicResource(Label.TextProperty, "NoPayslipMessage");
            messageLayout.Children.Add(noInfoLabel);

            var sharedDeviceLabel = new Label
            {
                AutomationId = "InfoLabel",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16"),
                Text = Device.RuntimePlatform == Device.Android
                    ? "Do not download a payslip if you are sharing this phone/tablet"
                    : Device.RuntimePlatform == Device.iOS
                        ? "Do not download a payslip if you are sharing this iPhone/iPad"
                        : null
            };
            sharedDeviceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PayslipNotAvailable", converter: booleanInversionConv));
            messageLayout.Children.Add(sharedDeviceLabel);

            var emailInfoLabel = new Label
            {
                AutomationId = "InfoLabel",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16")
            };
            emailInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PayslipNotAvailable", converter: booleanInversionConv));
            emailInfoLabel.SetDynamicResource(Label.TextProperty, "PayslipEmailMessage");
            messageLayout.Children.Add(emailInfoLabel);

            contentLayout.Children.Add(messageLayout);

            var detailsList = new ListView
            {
                Margin = new Thickness(0, 0, 0, 70),
                AutomationId = "DetailsList",
                HasUnevenRows = true,
                ItemTemplate = payslipTemplateSelector,
                SeparatorColor = (Color)FindStaticResource("DarkGrey")
            };
            detailsList.SetBinding(ListView.ItemsSourceProperty, new Binding("Payslips"));
            contentLayout.Children.Add(detailsList);

            pageLayout.Children.Add(contentLayout);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            pageLayout.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = (Style)FindStaticResource("activityIndicator")
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            pageLayout.Children.Add(progressIndicator);

            var statusView = new SeafarerStatusPageView
            {
                AutomationId = "StatusIndicator",
                Style = (Style)FindStaticResource("activityIndicator")
            };
            statusView.SetBinding(VisualElement.IsVisibleProperty, new Binding("StatusVisibility", BindingMode.TwoWay));
            pageLayout.Children.Add(statusView);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.ShowFAQButtonProperty, new Binding("ShowFAQButton"));
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            pageLayout.Children.Add(guidancePopUp);

            Content = pageLayout;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, so locally added resources win, then falls
        /// back to the application-wide resources.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
