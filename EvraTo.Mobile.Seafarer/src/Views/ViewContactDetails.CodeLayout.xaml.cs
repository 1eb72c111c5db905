/*
 * Builds the contact-details page in code: a three-row grid holding an offline banner, top
 * navigation, and a scrolling body bound to view-model properties, with the bottom navigation bar
 * and guidance popup overlaid on the last row.
 */
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewContactDetails : BaseView
    {
		public ViewContactDetails()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var dateConverter = new TextToExpectedDateFormatConverter();
			var stringToBoolConverter = new StringToBoolConverter();
			var resources = new ResourceDictionary();
			resources.Add("dateConv", dateConverter);
			resources.Add("StringToBoolConv", stringToBoolConverter);
			this.Resources = resources;
			this.AutomationId = "ViewMedicalDetails";
			ViewModelLocator.SetAutowireViewModel(this, true);

			var pageLayout = new Grid
			{
				AutomationId = "PageLayout",
				Style = (Style)FindStaticResource("pageLayout"),
				RowSpacing = 0d
			};
			pageLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			pageLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			pageLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			// Offline notice
			var offlineMessage = new StackLayout
			{
				AutomationId = "OfflineMessage",
				Style = (Style)FindStaticResource("navigationBackLayout"),
				BackgroundColor = Color.FromRgb(251, 232, 230),
				HeightRequest = 40d,
				Padding = new Thickness(3d, 0d, 0d, 0d)
			};
			Grid.SetRow(offlineMessage, 0);
			offlineMessage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOfflineMessageVisible", BindingMode.TwoWay));
			var offlineLabel = new Label
			{
				AutomationId = "OfflineLabel",
				Style = (Style)FindStaticResource("OfflineErrorMessage")
			};
			offlineLabel.SetBinding(Label.TextProperty, new Binding("OfflineErrorMessage", BindingMode.TwoWay));
			offlineMessage.Children.Add(offlineLabel);
			pageLayout.Children.Add(offlineMessage);

			// Top navigation
			var topNavigation = new TopBackNavigationView();
			topNavigation.SetValue(TopBackNavigationView.IsBackVisibleProperty, true);
			topNavigation.SetValue(TopBackNavigationView.IsInfoIconVisibleProperty, true);
			topNavigation.SetValue(TopBackNavigationView.IsContactUsVisibleProperty, true);
			Grid.SetRow(topNavigation, 1);
			topNavigation.SetValue(TopBackNavigationView.HelpCommandParameterProperty, "ViewContactDetails");
			pageLayout.Children.Add(topNavigation);

			// Main layout
			var mainLayout = new StackLayout
			{
				AutomationId = "MainLayout",
				Style = (Style)FindStaticResource("mainLayout"),
				Padding = new Thickness(0d, 0d, 0d, 50d)
			};
			Grid.SetRow(mainLayout, 2);

			var scrollableView = new ScrollView { AutomationId = "ScrollableView" };
			var contentLayout = new StackLayout
			{
				Padding = new Thickness(0d, 30d, 0d, 0d),
				AutomationId = "HeadersLayout",
				HorizontalOptions = LayoutOptions.Start
			};

			// Headers
			var headersLayout = new StackLayout
			{
				Padding = new Thickness(20d, 0d, 0d, 0d),
				AutomationId = "HeadersLayout",
				Spacing = 20d
			};
			var mainHeader = new Label
			{
				AutomationId = "MainHeader",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = (Style)FindStaticResource("pageTitleTealColor")
			};
			mainHeader.SetBinding(Label.TextProperty, "ViewMedicalDetails.Title");
			headersLayout.Children.Add(mainHeader);
			var subHeader = new Label { AutomationId = "SubHeader" };
			subHeader.SetBinding(Label.TextProperty, "ViewMedicalDetails.TaskTypeDescription");
			subHeader.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16");
			headersLayout.Children.Add(subHeader);
			contentLayout.Children.Add(headersLayout);

			// Due date
			var dueDateLayout = new StackLayout
			{
				Padding = new Thickness(20d, 10d, 10d, 0d),
				AutomationId = "HeadersLayout",
				Spacing = 10d
			};
			dueDateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)FindStaticResource("StringToBoolConv")));
			var dueDateLabel = new Label { AutomationId = "DueDateLabel" };
			dueDateLabel.SetDynamicResource(Label.TextProperty, "ToBeCompleted");
			dueDateLabel.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18");
			dueDateLayout.Children.Add(dueDateLabel);
			var dueDateTopDivider = new BoxView
			{
				Style = (Style)FindStaticResource("DividerBoxviewStyle"),
				Margin = new Thickness(-20d, 0d, -10d, 0d)
			};
			dueDateLayout.Children.Add(dueDateTopDivider);
			var dueDateValue = new Label { AutomationId = "DueDateValue" };
			dueDateValue.SetBinding(Label.TextProperty, new Binding("ViewMedicalDetails.DueDateUTC", converter: (IValueConverter)FindStaticResource("dateConv")));
			dueDateValue.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16");
			dueDateLayout.Children.Add(dueDateValue);
			var dueDateBottomDivider = new BoxView
			{
				Style = (Style)FindStaticResource("DividerBoxviewStyle"),
				Margin = new Thickness(-20d, 0d, -10d, 0d)
			};
			dueDateLayout.Children.Add(dueDateBottomDivider);
			contentLayout.Children.Add(dueDateLayout);

			// Contact details
			var contactDetailsGrid = new Grid
			{
				AutomationId = "ContactDetailsGrid",
				Padding = new Thickness(0d, 10d, 10d, 0d),
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			contactDetailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var contactDetailsLabel = new Label { AutomationId = "ContactDetailsLbl" };
			contactDetailsLabel.SetDynamicResource(Label.TextProperty, "ContactDetailsTitle");
			contactDetailsLabel.FontSize = 18d;
			contactDetailsLabel.FontAttributes = FontAttributes.Bold;
			Grid.SetRow(contactDetailsLabel, 0);
			contactDetailsLabel.Margin = new Thickness(20d, 20d, 10d, 0d);
			contactDetailsLabel.TextColor = (Color)FindStaticResource("darkGreen");
			contactDetailsLabel.Opacity = 0.9;
			var boldFontFamily = new OnPlatform<string>
			{
				Android = "KanaSans-Bold",
				iOS = "KanaSans-Bold"
			};
			contactDetailsLabel.FontFamily = (string)boldFontFamily;
			contactDetailsGrid.Children.Add(contactDetailsLabel);

			var separator = new BoxView
			{
				AutomationId = "BoxViewsSeperator",
				Color = (Color)FindStaticResource("lightGrey")
			};
			Grid.SetRow(separator, 1);
			contactDetailsGrid.Children.Add(separator);

			var surname = new LabelValueCustomControl { AutomationId = "SurName" };
			surname.SetDynamicResource(LabelValueCustomControl.HeadingTextProperty, "SurnameTitle");
			surname.SetBinding(LabelValueCustomControl.ValueTextProperty, "ContactDetails.Surname");
			Grid.SetRow(surname, 2);
			contactDetailsGrid.Children.Add(surname);

			var firstName = new LabelValueCustomControl { AutomationId = "FirsName" };
			firstName.SetDynamicResource(LabelValueCustomControl.HeadingTextProperty, "FirstName");
			firstName.SetBinding(LabelValueCustomControl.ValueTextProperty, "ContactDetails.Firstname");
			Grid.SetRow(firstName, 3);
			contactDetailsGrid.Children.Add(firstName);

			var email = new LabelValueCustomControl { AutomationId = "Email" };
			email.SetDynamicResource(LabelValueCustomControl.HeadingTextProperty, "Email");
			email.SetBinding(LabelValueCustomControl.ValueTextProperty, "ContactDetails.EmailAddress");
			Grid.SetRow(email, 4);
			contactDetailsGrid.Children.Add(email);

			var address = new LabelValueCustomControl { AutomationId = "Address" };
			address.SetDynamicResource(LabelValueCustomControl.HeadingTextProperty, "Address");
			address.SetBinding(LabelValueCustomControl.ValueTextProperty, "ContactDetails.Address");
			Grid.SetRow(address, 5);
			contactDetailsGrid.Children.Add(address);

			var number = new LabelValueCustomControl { AutomationId = "Number" };
			number.SetDynamicResource(LabelValueCustomControl.HeadingTextProperty, "NumberTitle");
			number.SetBinding(LabelValueCustomControl.ValueTextProperty, "ContactDetails.Number");
			Grid.SetRow(number, 6);
			contactDetailsGrid.Children.Add(number);

			var additionalInformationLabel = new Label { AutomationId = "AdditionalInformationLabel" };
			additionalInformationLabel.SetDynamicResource(Label.TextProperty, "AdditionalInformation");
			Grid.SetRow(additionalInformationLabel, 7);
			additionalInformationLabel.Margin = new Thickness(20d, 10d, 10d, 0d);
			additionalInformationLabel.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize18");
			additionalInformationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AdditionalInformation", converter: (IValueConverter)FindStaticResource("StringToBoolConv")));
			contactDetailsGrid.Children.Add(additionalInformationLabel);

			var additionalInformationValue = new Label { AutomationId = "AdditionalInformationValue" };
			additionalInformationValue.SetBinding(Label.TextProperty, "AdditionalInformation");
			additionalInformationValue.Margin = new Thickness(20d, 10d, 10d, 0d);
			additionalInformationValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("AdditionalInformation", converter: (IValueConverter)FindStaticResource("StringToBoolConv")));
			Grid.SetRow(additionalInformationValue, 8);
			additionalInformationValue.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16");
			contactDetailsGrid.Children.Add(additionalInformationValue);
			contentLayout.Children.Add(contactDetailsGrid);

			// Mark complete footer
			var footerLayout = new StackLayout
			{
				AutomationId = "FooterLayout",
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(20d, 5d, 20d, 10d)
			};
			Grid.SetRow(footerLayout, 9);
			footerLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMarkCompleteButtonVisible");
			var markReadButton = new Button { AutomationId = "MarkRead" };
			markReadButton.SetBinding(Button.CommandProperty, "SubmitCommand");
			markReadButton.SetDynamicResource(Button.TextProperty, "MarkAsComplete");
			markReadButton.Style = (Style)FindStaticResource("BaseButtonsStyle");
			markReadButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
			markReadButton.TextColor = Color.White;
			footerLayout.Children.Add(markReadButton);
			contentLayout.Children.Add(footerLayout);

			scrollableView.Content = contentLayout;
			mainLayout.Children.Add(scrollableView);

			// Completed / undo section
			var undoLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				BackgroundColor = (Color)FindStaticResource("lightTeal"),
				Margin = new Thickness(0d, 0d, 0d, 20d)
			};
			undoLayout.SetBinding(VisualElement.IsVisibleProperty, "IsMarkUndoButtonVisible");
			var undoTopLine = new BoxView
			{
				BackgroundColor = (Color)FindStaticResource("Green"),
				HeightRequest = 1d
			};
			undoLayout.Children.Add(undoTopLine);

			var completeLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(20d, 5d, 10d, 5d),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			var completeLabel = new Label();
			completeLabel.SetDynamicResource(Label.TextProperty, "Complete");
			completeLabel.TextColor = (Color)FindStaticResource("darkGreen");
			completeLabel.Style = (Style)FindStaticResource("labelHeaderDarkGreenSize16");
			completeLayout.Children.Add(completeLabel);
			var completeIcon = new Label
			{
				Text = "\uF00C",
				Style = (Style)FindStaticResource("solidFontAwesomeStyle"),
				FontSize = 22d,
				HorizontalOptions = LayoutOptions.End
			};
			completeLayout.Children.Add(completeIcon);
			undoLayout.Children.Add(completeLayout);

			var markUndoButton = new Button { AutomationId = "MarkUndoButton" };
			markUndoButton.SetBinding(Button.CommandProperty, "MarkTaskOpenCommand");
			markUndoButton.Style = (Style)FindStaticResource("BaseButtonsStyle");
			markUndoButton.SetDynamicResource(Button.TextProperty, "Uncheck");
			markUndoButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
			markUndoButton.TextColor = Color.White;
			undoLayout.Children.Add(markUndoButton);

			var undoBottomLine = new BoxView
			{
				BackgroundColor = (Color)FindStaticResource("Green"),
				HeightRequest = 1d
			};
			undoLayout.Children.Add(undoBottomLine);
			mainLayout.Children.Add(undoLayout);
			pageLayout.Children.Add(mainLayout);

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
			Grid.SetRow(guidancePopUp, 2);
			guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
			pageLayout.Children.Add(guidancePopUp);

			Content = pageLayout;
		}

		private object FindStaticResource(string key)
		{
			// Page resources are checked first, so "dateConv" and "StringToBoolConv", added at the
			// start of InitializeComponent, resolve here; other keys fall back to application
			// resources.
			if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
			{
				return value;
			}
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			// A key found in neither dictionary yields null.
			return null;
		}
 }
}
