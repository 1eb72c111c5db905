/*
 * Builds the account-creation form in code, binding the date, email and commands to an autowired
 * view model; pressing Completed on the email entry, or tapping the send label or arrow, runs
 * SendCommand.
 */
using Behaviors;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class CreateUserAccountPage : BaseView
    {
        private CustomEmailEntry Email;
        private Behaviors.EmailValidatorBehavior emailValidator;

        private void InitializeComponent()
        {
            Email = new CustomEmailEntry();
            emailValidator = new Behaviors.EmailValidatorBehavior();
            Email.StyleId = "Email";

            ViewModelLocator.SetAutowireViewModel(this, true);

            var parentLayout = new Grid
            {
                AutomationId = "ParentLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)StaticResource("pageLayout"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var backgroundLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(5, 46, 43)
            };

            var backgroundImage = new Image
            {
                Aspect = Aspect.AspectFill
            };
            RelativeLayout.SetHeightConstraint(backgroundImage, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(backgroundImage, Constraint.RelativeToParent(parent => parent.Width));
            backgroundImage.Source = ImageSource.FromFile("LoginNewBackground.png");
            backgroundImage.Margin = new Thickness(0, 400, 0, 0);
            ((System.Collections.Generic.ICollection<View>)backgroundLayout.Children).Add(backgroundImage);

            var contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0, 20, 20)
            };

            var headerLayout = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal
            };
            var goBackTap = new TapGestureRecognizer();
            goBackTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackActionCommand");
            headerLayout.GestureRecognizers.Add(goBackTap);

            var backIcon = new Label
            {
                AutomationId = "CogIcon",
                Style = (Style)StaticResource("backNavigationFontAwesome"),
                Text = "\uF053"
            };
            backIcon.TextColor = (Color)StaticResource("VisionGreen");
            headerLayout.Children.Add(backIcon);

            var goBackLabel = new Label
            {
                AutomationId = "GoBack",
                Style = (Style)StaticResource("goBack")
            };
            goBackLabel.SetDynamicResource(Label.TextProperty, "GoBack");
            goBackLabel.TextColor = (Color)StaticResource("VisionGreen");
            headerLayout.Children.Add(goBackLabel);
            contentLayout.Children.Add(headerLayout);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var createAccountLayout = new StackLayout
            {
                AutomationId = "CreateAccountLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var logoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            var appLogo = new SvgIcon
            {
                AutomationId = "AppLogo",
                HeightRequest = 60
            };
            appLogo.SetValue(FFImageLoading.Forms.CachedImage.SourceProperty, (ImageSource)"resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Vgroup.svg");
            appLogo.HorizontalOptions = LayoutOptions.CenterAndExpand;
            appLogo.VerticalOptions = LayoutOptions.Center;
            appLogo.WidthRequest = 55;
            logoLayout.Children.Add(appLogo);

            var applicationText = new Label
            {
                IsVisible = false,
                AutomationId = "ApplicationText",
                Style = (Style)StaticResource("AppLogoName")
            };
            applicationText.SetDynamicResource(Label.TextProperty, "AppName");
            logoLayout.Children.Add(applicationText);
            createAccountLayout.Children.Add(logoLayout);

            var separator = new Image
            {
                IsVisible = false,
                AutomationId = "Seperator",
                HeightRequest = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("separator.png"),
                WidthRequest = 40
            };
            createAccountLayout.Children.Add(separator);

            var welcomeMessage = new Label
            {
                AutomationId = "WelcomeMsg",
                Style = (Style)StaticResource("logInHeadersStyle")
            };
            welcomeMessage.SetDynamicResource(Label.TextProperty, "WelcomeMsgVCrew");
            createAccountLayout.Children.Add(welcomeMessage);

            var createAccountTitle = new Label
            {
                AutomationId = "CreateAccountTitle",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            createAccountTitle.SetDynamicResource(Label.TextProperty, "CreateAccountLable");
            createAccountTitle.TextColor = Color.White;
            createAccountLayout.Children.Add(createAccountTitle);

            var createAccountInfo = new Label
            {
                AutomationId = "CreateAccountInfo",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            createAccountInfo.SetDynamicResource(Label.TextProperty, "CreateAccountInfo");
            createAccountInfo.TextColor = Color.White;
            createAccountLayout.Children.Add(createAccountInfo);

            var dateOfBirthTitle = new Label
            {
                AutomationId = "DOBTitle",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            dateOfBirthTitle.SetDynamicResource(Label.TextProperty, "DateOfBirth");
            dateOfBirthTitle.TextColor = Color.White;
            createAccountLayout.Children.Add(dateOfBirthTitle);

            var dateOfBirthEntry = new ManualDateEntry
            {
                AutomationId = "DobEntry"
            };
            dateOfBirthEntry.SetValue(ManualDateEntry.BorderColorProperty, Color.Transparent);
            dateOfBirthEntry.BottomLineColor = (Color)StaticResource("lightGrey");
            dateOfBirthEntry.SetValue(ManualDateEntry.CustomBackGroundColorProperty, Color.Transparent);
            dateOfBirthEntry.SetBinding(ManualDateEntry.DateProperty, new Binding("DateOfBirth", BindingMode.TwoWay));
            dateOfBirthEntry.PlaceholderColor = (Color)StaticResource("WhiteWith60Opacity");
            dateOfBirthEntry.SetValue(ManualDateEntry.TextColorProperty, Color.White);
            createAccountLayout.Children.Add(dateOfBirthEntry);

            var sendPinLabel = new Label
            {
                AutomationId = "SendPinLabel",
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            sendPinLabel.SetDynamicResource(Label.TextProperty, "VerificationPin");
            sendPinLabel.TextColor = Color.White;
            createAccountLayout.Children.Add(sendPinLabel);

            Email.AutomationId = "UserEmailId";
            Email.Keyboard = Keyboard.Email;
            Email.SetDynamicResource(Entry.PlaceholderProperty, "MailPlaceholder");
            Email.PlaceholderColor = (Color)StaticResource("WhiteWith60Opacity");
            Email.SetBinding(Entry.TextProperty, new Binding("EmailId", BindingMode.TwoWay));
            Email.TextColor = Color.White;
            Email.Behaviors.Add(emailValidator);

            var completedBehavior = new EventHandlerBehavior();
            completedBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "Completed");
            var sendAction = new InvokeCommandAction();
            sendAction.SetBinding(InvokeCommandAction.CommandProperty, "SendCommand");
            ((BindableObjectCollection)completedBehavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(sendAction);
            Email.Behaviors.Add(completedBehavior);
            createAccountLayout.Children.Add(Email);

            var validationMessage = new Label
            {
                AutomationId = "ValidationMessage"
            };
            validationMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidMsg", BindingMode.TwoWay, source: emailValidator));
            validationMessage.SetBinding(VisualElement.StyleProperty, new Binding("IsValid", converter: (IValueConverter)StaticResource("boolToStyleEmail"), source: emailValidator));
            createAccountLayout.Children.Add(validationMessage);

            var actionsLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var helpLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)StaticResource("BaseLabelStyle"),
                Text = "Require Help Registering?",
                FontSize = 16,
                TextDecorations = TextDecorations.Underline
            };
            helpLabel.TextColor = (Color)StaticResource("VisionGreen");
            var helpTap = new TapGestureRecognizer();
            helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "HelpCommand");
            helpLabel.GestureRecognizers.Add(helpTap);
            actionsLayout.Children.Add(helpLabel);

            var sendCodeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)StaticResource("BaseLabelStyle")
            };
            sendCodeLabel.SetDynamicResource(Label.TextProperty, "SendCode");
            sendCodeLabel.FontSize = 18;
            sendCodeLabel.TextColor = (Color)StaticResource("VisionGreen");
            var sendCodeTap = new TapGestureRecognizer();
            sendCodeTap.SetBinding(TapGestureRecognizer.CommandProperty, "SendCommand");
            sendCodeLabel.GestureRecognizers.Add(sendCodeTap);
            actionsLayout.Children.Add(sendCodeLabel);

            var sendArrowLabel = new Label();
            sendArrowLabel.TextColor = (Color)StaticResource("VisionGreen");
            sendArrowLabel.FontSize = 18;
            sendArrowLabel.Style = (Style)StaticResource("solidFontAwesomeStyle");
            sendArrowLabel.Text = "\uF061";
            sendArrowLabel.Margin = new Thickness(3, 2, 7.6, 0);
            var sendArrowTap = new TapGestureRecognizer();
            sendArrowTap.SetBinding(TapGestureRecognizer.CommandProperty, "SendCommand");
            sendArrowLabel.GestureRecognizers.Add(sendArrowTap);
            actionsLayout.Children.Add(sendArrowLabel);

            createAccountLayout.Children.Add(actionsLayout);
            scrollView.Content = createAccountLayout;
            contentLayout.Children.Add(scrollView);
            ((System.Collections.Generic.ICollection<View>)backgroundLayout.Children).Add(contentLayout);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator"
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            progressIndicator.Style = (Style)StaticResource("activityIndicator");
            RelativeLayout.SetHeightConstraint(progressIndicator, Constraint.RelativeToParent(parent => parent.Height));
            RelativeLayout.SetWidthConstraint(progressIndicator, Constraint.RelativeToParent(parent => parent.Width));
            ((System.Collections.Generic.ICollection<View>)backgroundLayout.Children).Add(progressIndicator);

            parentLayout.Children.Add(backgroundLayout);
            Content = parentLayout;
        }

        /// <summary>
        /// Checks the page's resources before the application's, so a page-level key takes
        /// precedence; returns null when neither holds the key.
        /// </summary>
        private object StaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
