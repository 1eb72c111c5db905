/*
 * Builds the calendar page in code, binding its task list, help button, busy indicator and popup
 * to the view model.
 */
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class CalendarPage : BaseViewMasterDetail
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "booleanInversionConv", new BooleanInversionConverter() }
            };
            ViewModelLocator.SetAutowireViewModel(this, true);
            AutomationId = "CalendarPage";
            BackgroundImage = "logInBackground.png";

            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("60*,40*"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(30, 0, 0, 0)
                    : Device.Idiom == TargetIdiom.Tablet ? new Thickness(200, 0, 0, 0) : default(Thickness),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["PageToolbarTitleStyle"],
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "Calendar");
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
                CommandParameter = "CalendarPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolidFontFamily"],
                    Glyph = "\uF05A",
                    Size = 20,
                    Color = Color.FromHex("#848484")
                }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, "SeafarerHelpPageCommand");
            titleButtons.Children.Add(helpButton);
            titleGrid.Children.Add(titleButtons);

            NavigationPage.SetTitleView(this, titleGrid);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainGrid = new Grid
            {
                AutomationId = "MainStack",
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12, GridUnitType.Star) });

            var frame = new Frame
            {
                Padding = new Thickness(0, 0, 0, 70),
                AutomationId = "RoundedCornerFrameView",
                BackgroundColor = Color.White,
                BorderColor = Color.Transparent
            };
            Grid.SetRow(frame, 0);
            Grid.SetColumn(frame, 0);
            Grid.SetColumnSpan(frame, 3);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0, 20, 0, 0)
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            listView = new ListView
            {
                StyleId = "listView",
                Margin = new Thickness(20, 0, 20, 0),
                AutomationId = "TaskList",
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None
            };
            listView.SetBinding(ListView.ItemsSourceProperty, "CalenderTask");
            listView.SetBinding(ListView.SelectedItemProperty, "CalendarTaskItem", BindingMode.TwoWay);
            Grid.SetRow(listView, 1);

            var taskTemplateLoader = new au { root = this };
            var taskTemplate = new DataTemplate(taskTemplateLoader.LoadDataTemplate);
            taskTemplateLoader.parentValues = new object[] { taskTemplate, listView, contentGrid, frame, mainGrid, rootGrid, this };
            listView.ItemTemplate = taskTemplate;
            contentGrid.Children.Add(listView);

            var noAppointmentsLabel = new Label
            {
                Margin = new Thickness(0, 50, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"]
            };
            noAppointmentsLabel.SetBinding(IsVisibleProperty, "IsNoPageInfoAvailable", BindingMode.TwoWay);
            noAppointmentsLabel.SetDynamicResource(Label.TextProperty, "CalendarNoAppointmentsMessage");
            Grid.SetRow(noAppointmentsLabel, 1);
            contentGrid.Children.Add(noAppointmentsLabel);

            frame.Content = contentGrid;
            mainGrid.Children.Add(frame);
            rootGrid.Children.Add(mainGrid);

            rootGrid.Children.Add(new NavigationBar
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            });

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["activityIndicator"],
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            progressIndicator.SetBinding(IsVisibleProperty, "Busy");
            rootGrid.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            rootGrid.Children.Add(guidancePopUp);

            Content = rootGrid;
        }
    }
}
