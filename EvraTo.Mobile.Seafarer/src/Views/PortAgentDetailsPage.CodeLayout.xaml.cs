/*
 * Builds the port agent details page in code: title bar with help button, offline banner, agent
 * name, e-mail and phone sections bound to PortDetails, and a service list. FindStaticResource
 * resolves styles from page resources first, then application resources.
 */
using EvraTo.Mobile.Seafarer.Controllers;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PortAgentDetailsPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Resources is replaced before any lookup, so shared styles such as FrameStyle must come
        /// from application resources.
        /// </summary>
        private void InitializeComponent()
        {
            var stringToBoolConverter = new StringToBoolConverter();
            Resources = new ResourceDictionary();
            Resources.Add("StringToBoolConv", stringToBoolConverter);

            var shadowFrameStyle = new Style(typeof(PancakeView))
            {
                BasedOn = (Style)FindStaticResource("FrameStyle")
            };
            shadowFrameStyle.Setters.Add(new Setter
            {
                Property = PancakeView.ShadowProperty,
                Value = FindStaticResource("ShadowValue")
            });
            Resources.Add("ShadowFrameStyle", shadowFrameStyle);

            var shadowContractFrameStyle = new Style(typeof(PancakeView))
            {
                BasedOn = (Style)FindStaticResource("FrameStyle")
            };
            shadowContractFrameStyle.Setters.Add(new Setter
            {
                Property = PancakeView.ShadowProperty,
                Value = FindStaticResource("ShadowValueForContract")
            });
            Resources.Add("ShadowContractFrameStyle", shadowContractFrameStyle);

            AutomationId = "PortAgentDetailsPage";

            // Title bar
            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(50, 0, 0, 0)
                    : Device.Idiom == TargetIdiom.Tablet ? new Thickness(200, 0, 0, 0) : default(Thickness),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "PortAgentDetails");
            titleGrid.Children.Add(titleLabel);

            var helpLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            Grid.SetColumn(helpLayout, 1);

            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "PortAgentDetailsPage",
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
            helpLayout.Children.Add(helpButton);
            titleGrid.Children.Add(helpLayout);

            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0
            };

            var offlineLayout = new StackLayout
            {
                Padding = new Thickness(3, 5, 0, 5),
                AutomationId = "OfflineMessage",
                BackgroundColor = Color.FromHex("#FBE8E6"),
                HeightRequest = 40
            };
            offlineLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOfflineMessageVisible", BindingMode.TwoWay));
            offlineLayout.Style = (Style)FindStaticResource("navigationBackLayout");

            var offlineLabel = new Label
            {
                AutomationId = "OfflineLabel",
                Style = (Style)FindStaticResource("OfflineErrorMessage")
            };
            offlineLabel.SetBinding(Label.TextProperty, new Binding("OfflineErrorMessage", BindingMode.TwoWay));
            offlineLayout.Children.Add(offlineLabel);
            mainGrid.Children.Add(offlineLayout);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(5)
            };
            Grid.SetRow(scrollView, 2);

            var scrollContent = new StackLayout();

            var detailsFrame = new PancakeView
            {
                AutomationId = "RoundedCornerFrameView",
                Style = shadowFrameStyle,
                VerticalOptions = LayoutOptions.Start
            };

            var detailsLayout = new StackLayout
            {
                Padding = new Thickness(15)
            };

            // Agent name
            var agentLayout = new StackLayout();
            agentLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PortDetails.AgentName", converter: stringToBoolConverter));

            var agentHeading = new Label
            {
                AutomationId = "AgentHeading",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            agentHeading.SetDynamicResource(Label.TextProperty, "AgentName");
            Grid.SetRow(agentHeading, 0);
            agentLayout.Children.Add(agentHeading);

            var agentLabel = new Label
            {
                AutomationId = "AgentLabel",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16"),
                VerticalOptions = LayoutOptions.Center
            };
            agentLabel.SetBinding(Label.TextProperty, new Binding("PortDetails.AgentName"));
            Grid.SetRow(agentLabel, 2);
            agentLayout.Children.Add(agentLabel);
            detailsLayout.Children.Add(agentLayout);

            var agentDivider = new BoxView();
            agentDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("PortDetails.AgentName", converter: stringToBoolConverter));
            agentDivider.Style = (Style)FindStaticResource("DividerBoxviewDarkStyle");
            detailsLayout.Children.Add(agentDivider);

            // Agent e-mail
            var emailLayout = new StackLayout();
            emailLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PortDetails.AgentEmail", converter: stringToBoolConverter));

            var emailHeading = new Label
            {
                AutomationId = "EmailHeading",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            emailHeading.SetDynamicResource(Label.TextProperty, "AgentEmail");
            emailLayout.Children.Add(emailHeading);

            var emailTapLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            var emailTap = new TapGestureRecognizer();
            emailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("EmailTapCommand"));
            emailTapLayout.GestureRecognizers.Add(emailTap);

            EmailLabel = new CustomLabel
            {
                StyleId = "EmailLabel",
                AutomationId = "EmailLabel",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16"),
                TextColor = (Color)FindStaticResource("DarkBlue")
            };
            EmailLabel.SetValue(CustomLabel.IsUnderlineProperty, true);
            EmailLabel.SetBinding(Label.TextProperty, new Binding("PortDetails.AgentEmail"));
            emailTapLayout.Children.Add(EmailLabel);
            emailLayout.Children.Add(emailTapLayout);
            detailsLayout.Children.Add(emailLayout);

            var emailDivider = new BoxView();
            emailDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("PortDetails.AgentEmail", converter: stringToBoolConverter));
            emailDivider.Style = (Style)FindStaticResource("DividerBoxviewDarkStyle");
            detailsLayout.Children.Add(emailDivider);

            // Company telephone
            var phoneLayout = new StackLayout();
            phoneLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PortDetails.CompanyTelephone", converter: stringToBoolConverter));

            var phoneHeading = new Label
            {
                AutomationId = "PhoneHeading",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            phoneHeading.SetDynamicResource(Label.TextProperty, "CompanyTelephone");
            Grid.SetRow(phoneHeading, 0);
            phoneLayout.Children.Add(phoneHeading);

            var phoneTapLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(phoneTapLayout, 2);
            var phoneTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            phoneTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PhoneTapCommand"));
            phoneTapLayout.GestureRecognizers.Add(phoneTap);

            PhoneLabel = new CustomLabel
            {
                StyleId = "PhoneLabel",
                AutomationId = "PhoneLabel",
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16"),
                TextColor = (Color)FindStaticResource("DarkBlue")
            };
            PhoneLabel.SetBinding(Label.TextProperty, new Binding("PortDetails.CompanyTelephone"));
            phoneTapLayout.Children.Add(PhoneLabel);
            phoneLayout.Children.Add(phoneTapLayout);
            detailsLayout.Children.Add(phoneLayout);

            // Shown while no agent is assigned
            var awaitingAssignmentLabel = new Label
            {
                Margin = new Thickness(0, 50, 0, 0),
                AutomationId = "AwaitingAssignment",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16")
            };
            awaitingAssignmentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNoPageInfoAvailable", BindingMode.TwoWay));
            awaitingAssignmentLabel.SetDynamicResource(Label.TextProperty, "AwaitingAssignment");
            detailsLayout.Children.Add(awaitingAssignmentLabel);

            detailsFrame.Content = detailsLayout;
            scrollContent.Children.Add(detailsFrame);

            // Service details list
            var serviceLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };
            Grid.SetRowSpan(serviceLayout, 3);
            Grid.SetColumnSpan(serviceLayout, 2);
            serviceLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BriefDetailForService"));
            BindableLayout.SetItemTemplate(serviceLayout, new DataTemplate(LoadBriefDetailTemplate));
            scrollContent.Children.Add(serviceLayout);

            scrollView.Content = scrollContent;
            mainGrid.Children.Add(scrollView);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(navigationBar, 3);
            mainGrid.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindStaticResource("activityIndicator"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            Grid.SetRowSpan(progressIndicator, 4);
            mainGrid.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            Grid.SetRowSpan(guidancePopUp, 4);
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            mainGrid.Children.Add(guidancePopUp);

            Content = mainGrid;
        }

        private object FindStaticResource(string key)
        {
            // Page keys win over application keys with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Returns null on a miss, which the callers cast directly.
            return null;
        }
    }
}
