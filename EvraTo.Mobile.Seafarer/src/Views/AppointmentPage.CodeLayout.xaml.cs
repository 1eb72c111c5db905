/*
 * Builds the page's visual tree in code: a three-row grid holding an offline banner, back
 * navigation, and a scrolling appointment form bound to the view model, with busy indicator,
 * bottom bar and guidance popup overlaid.
 */
using System.ComponentModel;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class AppointmentPage : BaseView
    { 
        private Button MarkCompleteBtn;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "dateConv", new TextToExpectedDateFormatConverter() },
                { "StringToBoolConv", new StringToBoolConverter() }
            };
            AutomationId = "AppointmentPage";
            ViewModelLocator.SetAutowireViewModel(this, true);

            var pageLayout = new Grid
            {
                AutomationId = "PageLayout",
                Style = (Style)GetStaticResource("pageLayout"),
                RowSpacing = 0
            };
            pageLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Offline banner
            var offlineLabel = new Label
            {
                AutomationId = "OfflineLabel",
                Style = (Style)GetStaticResource("OfflineErrorMessage"),
                TextColor = (Color)GetStaticResource("MarineBlack")
            };
            offlineLabel.SetBinding(Label.TextProperty, new Binding("OfflineErrorMessage", BindingMode.TwoWay));

            var offlineMessage = new StackLayout
            {
                AutomationId = "OfflineMessage",
                Style = (Style)GetStaticResource("navigationBackLayout"),
                BackgroundColor = Color.FromHex("#FBE8E6"),
                HeightRequest = 40,
                Padding = new Thickness(3, 0, 0, 0),
                Children = { offlineLabel }
            };
            offlineMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOfflineMessageVisible", BindingMode.TwoWay));
            Grid.SetRow(offlineMessage, 0);
            pageLayout.Children.Add(offlineMessage);

            // Top navigation
            var topNavigation = new TopBackNavigationView
            {
                VerticalOptions = LayoutOptions.Start
            };
            topNavigation.SetValue(TopBackNavigationView.IsBackVisibleProperty, true);
            topNavigation.SetValue(TopBackNavigationView.IsInfoIconVisibleProperty, true);
            topNavigation.SetValue(TopBackNavigationView.HelpCommandParameterProperty, "AppointmentPage");
            topNavigation.SetValue(TopBackNavigationView.IsContactUsVisibleProperty, true);
            Grid.SetRow(topNavigation, 1);
            pageLayout.Children.Add(topNavigation);

            // Headers
            var mainHeader = new Label
            {
                AutomationId = "MainHeader",
                Style = (Style)GetStaticResource("pageTitleTealColor"),
                TextColor = (Color)GetStaticResource("MarineBlack")
            };
            mainHeader.SetBinding(Label.TextProperty, new Binding("ViewMedicalDetails.Title"));

            var subHeader = new Label
            {
                AutomationId = "SubHeader",
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16"),
                TextColor = (Color)GetStaticResource("MarineBlack")
            };
            subHeader.SetBinding(Label.TextProperty, new Binding("ViewMedicalDetails.TaskTypeDescription"));

            var headersLayout = new StackLayout
            {
                Padding = new Thickness(20, 30, 0, 20),
                AutomationId = "HeadersLayout",
                Spacing = 20,
                HorizontalOptions = LayoutOptions.Start,
                Children = { mainHeader, subHeader }
            };

            // Appointment date and information
            var dateEntry = new ManualDateEntry
            {
                AutomationId = "AppointmentDateEntry",
                Margin = new Thickness(20),
                BorderColor = (Color)GetStaticResource("lightGrey")
            };
            dateEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDateEntryVisible"));
            dateEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnable"));
            dateEntry.SetBinding(ManualDateEntry.DateProperty, new Binding("Date", BindingMode.TwoWay));
            dateEntry.SetValue(ManualDateEntry.BottomLineColorProperty, Color.Transparent);
            dateEntry.SetValue(ManualDateEntry.CustomBackGroundColorProperty, Color.Transparent);

            var infoEditor = new CustomEditor
            {
                AutomationId = "AdditionalInfoEntry",
                Margin = new Thickness(20, 0, 20, 20),
                Style = (Style)GetStaticResource("GenericEditorStyle"),
                HeightRequest = 60
            };
            infoEditor.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInfoEditorVisible"));
            infoEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnable"));
            infoEditor.SetBinding(Editor.TextProperty, new Binding("Information"));

            // Due date
            var dueDateLabel = new Label
            {
                AutomationId = "DueDateLabel",
                Margin = new Thickness(20, 0, 20, 0),
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize18")
            };
            dueDateLabel.SetDynamicResource(Label.TextProperty, "ToBeCompleted");
            dueDateLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)GetStaticResource("StringToBoolConv")));

            var dueDateDivider = new BoxView
            {
                Style = (Style)GetStaticResource("DividerBoxviewStyle")
            };
            dueDateDivider.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)GetStaticResource("StringToBoolConv")));

            var dueDateValue = new Label
            {
                AutomationId = "DueDateValue",
                Margin = new Thickness(20, 0, 20, 0),
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            dueDateValue.SetBinding(Label.TextProperty,
                new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)GetStaticResource("dateConv")));

            var dueDateValueDivider = new BoxView
            {
                Style = (Style)GetStaticResource("DividerBoxviewStyle")
            };
            dueDateValueDivider.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)GetStaticResource("StringToBoolConv")));

            // Additional information
            var additionalInfoLabel = new Label
            {
                AutomationId = "AdditionalInformationLabel",
                Margin = new Thickness(20, 10, 20, 0),
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize18")
            };
            additionalInfoLabel.SetDynamicResource(Label.TextProperty, "AdditionalInformation");
            additionalInfoLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AdditionalInformation", converter: (IValueConverter)GetStaticResource("StringToBoolConv")));

            var additionalInfoValue = new Label
            {
                AutomationId = "AdditionalInformationValue",
                Margin = new Thickness(20, 0, 20, 0),
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            additionalInfoValue.SetBinding(Label.TextProperty, new Binding("AdditionalInformation"));

            // Mark complete
            MarkCompleteBtn = new Button
            {
                StyleId = "MarkCompleteBtn",
                AutomationId = "MarkCompleteButton",
                Style = (Style)GetStaticResource("BaseButtonsStyle"),
                Margin = new Thickness(20, 0, 20, 20),
                TextColor = Color.White
            };
            MarkCompleteBtn.SetBinding(Button.CommandProperty, new Binding("MarkTaskCompleteCommand"));
            MarkCompleteBtn.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMarkCompleteButtonVisible"));
            MarkCompleteBtn.SetDynamicResource(Button.TextProperty, "MarkComplete");
            MarkCompleteBtn.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            // Completed state with undo
            var undoCompleteLabel = new Label
            {
                AutomationId = "CompleteLabel",
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            undoCompleteLabel.SetDynamicResource(Label.TextProperty, "Complete");

            var undoCheckIcon = new Label
            {
                Text = "\uF00C",
                Style = (Style)GetStaticResource("solidFontAwesomeStyle"),
                FontSize = 22,
                HorizontalOptions = LayoutOptions.End
            };

            var undoCompleteRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { undoCompleteLabel, undoCheckIcon }
            };

            var undoButton = new Button
            {
                AutomationId = "MarkUndoButton",
                Style = (Style)GetStaticResource("BaseButtonsStyle"),
                TextColor = Color.White
            };
            undoButton.SetBinding(Button.CommandProperty, new Binding("MarkTaskOpenCommand"));
            undoButton.SetDynamicResource(Button.TextProperty, "Uncheck");
            undoButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            var undoLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = (Color)GetStaticResource("lightTeal"),
                Margin = new Thickness(0, 0, 0, 20),
                Children =
                {
                    new BoxView { BackgroundColor = (Color)GetStaticResource("Green"), HeightRequest = 1 },
                    undoCompleteRow,
                    undoButton,
                    new BoxView { BackgroundColor = (Color)GetStaticResource("Green"), HeightRequest = 1 }
                }
            };
            undoLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMarkUndoButtonVisible"));

            // Completed state without undo
            var markCompleteLabel = new Label
            {
                AutomationId = "CompleteLabel",
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            markCompleteLabel.SetDynamicResource(Label.TextProperty, "Complete");

            var markCheckIcon = new Label
            {
                Text = "\uF00C",
                Style = (Style)GetStaticResource("solidFontAwesomeStyle"),
                FontSize = 22,
                HorizontalOptions = LayoutOptions.End
            };

            var markCompleteRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { markCompleteLabel, markCheckIcon }
            };

            var markLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = (Color)GetStaticResource("lightTeal"),
                Margin = new Thickness(0, 0, 0, 20),
                Children =
                {
                    new BoxView { BackgroundColor = (Color)GetStaticResource("Green"), HeightRequest = 1 },
                    markCompleteRow,
                    new BoxView { BackgroundColor = (Color)GetStaticResource("Green"), HeightRequest = 1 }
                }
            };
            markLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMarkLayoutVisible"));

            var mainLayout = new StackLayout
            {
                AutomationId = "MainLayout",
                Padding = new Thickness(0, 0, 0, 50),
                Children =
                {
                    headersLayout,
                    dateEntry,
                    infoEditor,
                    dueDateLabel,
                    dueDateDivider,
                    dueDateValue,
                    dueDateValueDivider,
                    additionalInfoLabel,
                    additionalInfoValue,
                    MarkCompleteBtn,
                    undoLayout,
                    markLayout
                }
            };

            var mainLayoutScrollView = new ScrollView
            {
                AutomationId = "MainLayoutScrollView",
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = mainLayout
            };
            Grid.SetRow(mainLayoutScrollView, 2);
            pageLayout.Children.Add(mainLayoutScrollView);

            // Busy indicator
            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = (Style)GetStaticResource("activityIndicator")
            };
            Grid.SetRowSpan(progressIndicator, 3);
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            pageLayout.Children.Add(progressIndicator);

            // Bottom navigation
            var navigationBar = new NavigationBar
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(navigationBar, 2);
            pageLayout.Children.Add(navigationBar);

            // Guidance popup
            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            Grid.SetRow(guidancePopUp, 2);
            pageLayout.Children.Add(guidancePopUp);

            Content = pageLayout;
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's, returning null when
        /// neither has the key; casting that null to Color throws.
        /// </summary>
        private object GetStaticResource(string key)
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
