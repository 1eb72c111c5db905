/*
 * Builds the document upload list page entirely in code, with no XAML. A ListView bound to
 * DocUploadList carries a header of upload title, task details, external link, additional
 * information and count sections, each shown or hidden by view-model flags. Add more and Submit
 * buttons sit below the list. The grid overlays a navigation bar, a busy indicator and a guidance
 * popup.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DocUploadListPage : BaseView
    {
        private ListView DocList;
        private Label url;
        /// <summary>
        /// Works as an underline under the link text: its width is bound to url's Width, and its -8
        /// top margin pulls it up under the text.
        /// </summary>
        private BoxView customBox;

        public DocUploadListPage()
        {
            // Must run first, since bindings inside it fetch the converters from Resources by key.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code; later bindings expect "dateConv" and "StringToBoolConv" already
        /// in Resources.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("dateConv", new TextToExpectedDateFormatConverter());
            Resources.Add("StringToBoolConv", new StringToBoolConverter());
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            AutomationId = "DocUploadListPage";

            var logoHeight = new OnIdiom<Thickness>
            {
                Phone = new Thickness(30, 0, 0, 0),
                Tablet = new Thickness(200, 0, 0, 0)
            };
            Label label = new Label
            {
                Margin = logoHeight,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["teal"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            label.SetDynamicResource(Label.TextProperty, "Dashboard");

            StackLayout stackLogoView = new StackLayout
            {
                Children =
                {
                    label,
                }
            };

            NavigationPage.SetTitleView(this, stackLogoView);

            Grid grid = new Grid()
            {
                AutomationId = "ParentLayout",
            };

            grid.HorizontalOptions = LayoutOptions.FillAndExpand;

            grid.Style = (Style)Application.Current.Resources["pageLayout"];

            grid.VerticalOptions = LayoutOptions.FillAndExpand;

            StackLayout mainStack = new StackLayout
            {
                Padding = new Thickness(0,0,0,45),
                AutomationId = "PageLayout",
                Spacing = 10,
            };

            #region TopNavigationBar
            TopBackNavigationView topNavigation = new TopBackNavigationView
            {
                IsBackVisible = true,
                HelpCommandParameter = GetType().Name,
                IsContactUsVisible = true,
                IsInfoIconVisible = true
            };
            mainStack.Children.Add(topNavigation);
            #endregion

            DocList = new ListView
            {
                AutomationId = "DocumentList",
                HasUnevenRows = true,
                HorizontalOptions=LayoutOptions.FillAndExpand, 
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            DocList.SetBinding(ListView.ItemsSourceProperty, new Binding("DocUploadList", BindingMode.TwoWay));

            StackLayout listHeader = new StackLayout();

            StackLayout headerLayout = new StackLayout
            {
                Padding = new Thickness(20, 30, 20, 0),
                AutomationId = "DocUploadTitleLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            
            headerLayout.SetBinding(StackLayout.IsVisibleProperty, new Binding("IsDocUploadTemplateVisible"));

            Label headerTitle = new Label()
            {
                AutomationId = "DocUploadTitle",
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)Application.Current.Resources["forgotPwdHeader"],
            };
            headerTitle.SetDynamicResource(Label.TextProperty, "DocumentUpload");
            headerLayout.Children.Add(headerTitle);
            listHeader.Children.Add(headerLayout);

            StackLayout taskHeadingMainLayout = new StackLayout
            {
                Padding = new Thickness(20, 40, 20, 0),
                AutomationId = "TaskTemplate",
            };

            taskHeadingMainLayout.SetBinding(StackLayout.IsVisibleProperty, new Binding("IsTaskemplateVisible"));

            Label headingTitle = new Label
            {
                AutomationId = "TaskHeading",
                Margin = new Thickness(-5, 0, -20, 0),
                Style = (Style)Application.Current.Resources["pageTitleTealColor"],
            };
            headingTitle.SetBinding(Label.TextProperty, new Binding("SelectedTask.Title"));

            Label headingDescriptionTitle = new Label
            {
                AutomationId = "TaskDescription",
                Margin = new Thickness(0,0,0,20),
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"]
            };
            headingDescriptionTitle.SetBinding(Label.TextProperty, new Binding("SelectedTask.TaskTypeDescription"));

            Label ToBeCompletedLabel = new Label
            {
                Margin = new Thickness(0,15,0,0),
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize18"],
            };
            ToBeCompletedLabel.SetDynamicResource(Label.TextProperty, "ToBeCompleted");

            BoxView DividerBoxView = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)Application.Current.Resources["lightGrey"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            taskHeadingMainLayout.Children.Add(headingTitle);
            taskHeadingMainLayout.Children.Add(headingDescriptionTitle);
            taskHeadingMainLayout.Children.Add(ToBeCompletedLabel);
            taskHeadingMainLayout.Children.Add(DividerBoxView);

            #region TaskView
            Label dueDateTitle = new Label
            {
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"],
                TextColor = (Color)Application.Current.Resources["darkGreen"],
            };
            dueDateTitle.SetBinding(Label.TextProperty, new Binding("SelectedTask.DueDateUTC", converter: (IValueConverter)Resources["dateConv"]));

            BoxView DivideBoxView = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)Application.Current.Resources["lightGrey"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            taskHeadingMainLayout.Children.Add(dueDateTitle);
            taskHeadingMainLayout.Children.Add(DivideBoxView);

            StackLayout linksStack = new StackLayout
            {
                AutomationId = "ExternalLinks"
            };

            linksStack.SetBinding(IsVisibleProperty, new Binding("IsExternalLinkVisible"));
            Label extLinkTitle = new Label
            {
                AutomationId = "AvailableLink",
                Margin = new Thickness(0, 15, 0, 0),
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize18"],
            };
            extLinkTitle.SetDynamicResource(Label.TextProperty, "ExternalLinks");

            BoxView divider1 = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)Application.Current.Resources["lightGrey"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout linkStack = new StackLayout
            {
                AutomationId = "UnderlineLink",
                Margin = new Thickness(0, 15, 0, 0),               
            };

            TapGestureRecognizer linkTap = new TapGestureRecognizer();
            linkTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ExternalLinkOpenCommand"));
            linkStack.GestureRecognizers.Add(linkTap);
           
            url = new Label
            {
                AutomationId = "UnderlinedUrl",
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"],
                TextColor = (Color)Application.Current.Resources["darkGreen"],
            };
            url.SetBinding(Label.TextProperty, new Binding("URL"));

            customBox = new BoxView
            {
                AutomationId = "Boxview",
                Margin = new Thickness(0, -8, 0, 0),
                BackgroundColor = (Color)Application.Current.Resources["darkGreen"],
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Start,
            };
            customBox.SetBinding(WidthRequestProperty, new Binding("Width", source: url));

            linkStack.Children.Add(url);
            linkStack.Children.Add(customBox);

            BoxView divider2 = new BoxView
            {
                HeightRequest = 1,
                Color = (Color)Application.Current.Resources["lightGrey"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            linksStack.Children.Add(extLinkTitle);
            linksStack.Children.Add(divider1);
            linksStack.Children.Add(linkStack);
            linksStack.Children.Add(divider2);
            taskHeadingMainLayout.Children.Add(linksStack);
            listHeader.Children.Add(taskHeadingMainLayout);


            StackLayout additionalInformationlayout = new StackLayout
            {
                Padding = new Thickness(20,40,20,0),
                AutomationId = "AdditionalInformationLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing=10
            };

            additionalInformationlayout.SetBinding(IsVisibleProperty, new Binding("AdditionalInformation", 
                converter: (StringToBoolConverter)Resources["StringToBoolConv"]));
            Label addInfoTitle = new Label
            {
                AutomationId = "AdditionalInformationLabel",               
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize18"],
            };
            addInfoTitle.SetDynamicResource(Label.TextProperty, "AdditionalInformation");

            Label addInfoValue = new Label
            {
                AutomationId = "AdditionalInformationValue",
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"],
            };
            addInfoValue.SetBinding(Label.TextProperty, new Binding("AdditionalInformation"));

            additionalInformationlayout.Children.Add(addInfoTitle);
            additionalInformationlayout.Children.Add(addInfoValue);
            listHeader.Children.Add(additionalInformationlayout);


            StackLayout docUploadCountLayout = new StackLayout()
            {
                Padding = new Thickness(20, 40, 20, 0),
                AutomationId = "DocUploadCountLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
            };
            Label docuploadCount = new Label
            {
                AutomationId = "DocUploadCount",                
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize18"]
            };
            docuploadCount.SetBinding(Label.TextProperty, new Binding("DocListCount"));
            docUploadCountLayout.Children.Add(docuploadCount);

            BoxView divider1Logo = new BoxView
            {
                AutomationId = "divider1Logo",
                Style = (Style)Application.Current.Resources["DividerBoxviewStyle"]
            };
            docUploadCountLayout.Children.Add(divider1Logo);
            listHeader.Children.Add(docUploadCountLayout);

            #endregion
            DocList.Header = listHeader;

            DataTemplate bookingCellTemplate = new DataTemplate(new DocItemTemplate { root = this }.LoadDataTemplate);
            DocList.ItemTemplate = bookingCellTemplate;
            mainStack.Children.Add(DocList);

            StackLayout imageLayout = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 20),
                AutomationId = "MoreLayout",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            imageLayout.SetBinding(IsVisibleProperty, new Binding("IsImagePreviewVisible",
                BindingMode.TwoWay));
            imageLayout.Spacing = 10;
            imageLayout.VerticalOptions = LayoutOptions.EndAndExpand;
            Button btnAddMoreDocument = new Button
            {
                AutomationId = "AddMoreButton",
                Margin = new Thickness(0),
                Style = (Style)Application.Current.Resources["WhiteDarkGreenButtonsStyle"],
            };
            btnAddMoreDocument.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            btnAddMoreDocument.SetBinding(Button.CommandProperty, new Binding("AddMoreCommand"));
            btnAddMoreDocument.SetDynamicResource(Button.TextProperty, "Addmore");
            btnAddMoreDocument.SetDynamicResource(Button.TextColorProperty, "PrimaryColor");
            Grid.SetRow(btnAddMoreDocument, 1);

            Button btnDone = new Button
            {
                AutomationId = "DoneButton",
                Style = (Style)Application.Current.Resources["BaseButtonsStyle"],
                TextColor = Color.White
            };
            btnDone.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");
            btnDone.SetBinding(Button.CommandProperty, new Binding("SubmitCommand"));
            btnDone.SetDynamicResource(Button.TextProperty, "Submit");

            imageLayout.Children.Add(btnAddMoreDocument);
            imageLayout.Children.Add(btnDone);

            mainStack.Children.Add(imageLayout);
            grid.Children.Add(mainStack);

            NavigationBar navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            grid.Children.Add(navigationBar);

            ProgressIndicator transactionIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = (Style)Application.Current.Resources["activityIndicator"]
            };
            transactionIndicator.SetBinding(IsVisibleProperty, new Binding("Busy"));
            grid.Children.Add(transactionIndicator);

            CustomCMSGuidancePopUpView CmsGuidance = new CustomCMSGuidancePopUpView();
            CmsGuidance.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            grid.Children.Add(CmsGuidance);

            Content = grid;
        }

        /// <summary>
        /// Builds one row of the page list: the page's thumbnail, its file name and a delete icon
        /// that runs the row's DeleteImage command with the row itself.
        /// </summary>
        private sealed class DocItemTemplate
        {
            internal DocUploadListPage root;

            /// <summary>
            /// DataTemplate calls this once per created cell, so each row gets its own controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var thumbnail = new Image
                {
                    AutomationId = "DocumentThumbnail",
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 60,
                    WidthRequest = 50
                };
                thumbnail.SetBinding(Image.SourceProperty, new Binding("DocImageSource"));

                var fileName = new Label
                {
                    AutomationId = "DocumentName",
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"]
                };
                fileName.SetBinding(Label.TextProperty, new Binding("FileName"));

                var deleteIcon = new Label
                {
                    AutomationId = "DeleteIcon",
                    Text = "\uF00D",
                    TextColor = (Color)Application.Current.Resources["TankerRed"],
                    Style = (Style)Application.Current.Resources["backNavigationFontAwesome"],
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 30
                };
                var deleteTap = new TapGestureRecognizer();
                // Resolved against the row's item, not the page view model.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeleteImage"));
                // "." passes the row's item itself, so the command knows which entry to delete.
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteIcon.GestureRecognizers.Add(deleteTap);

                var row = new StackLayout
                {
                    Padding = new Thickness(20, 5),
                    Orientation = StackOrientation.Horizontal,
                    Children = { thumbnail, fileName, deleteIcon }
                };
                return new ViewCell { View = row };
            }
        }
    }
}
