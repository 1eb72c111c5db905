/*
 * Builds the page's view tree in code. It first registers converters, styles and templates in the
 * page resources, then assembles a title bar, a list of planned assignments with a no-records
 * message, and overlay views. Resources are read page-first, so each one is added before any
 * lookup that needs it.
 */
using Prism.Behaviors;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.DataTemplate_Selector;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
        private PlannedAssignmentsPage PlannedAssignments;
        private ListView ListViewPlannedAssignments;
        private Label LabelNoRecordsMessage;

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("fromCurrentDayDifferenceConverter", new FromCurrentDayDifferenceConverter());
            resources.Add("nullValueBoolConverter", new NullValueToBoolConverter());

            var upcomingAssignmentStackStyle = new Style(typeof(StackLayout));
            upcomingAssignmentStackStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal });
            upcomingAssignmentStackStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d });
            upcomingAssignmentStackStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(20d, 20d, 20d, 0d) });
            upcomingAssignmentStackStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("UpcomingAssignmentStackStyle", upcomingAssignmentStackStyle);

            var vesselIconLabelStyle = new Style(typeof(Label));
            vesselIconLabelStyle.BasedOn = (Style)GetStaticResource("solidFontAwesomeStyle");
            vesselIconLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            vesselIconLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            vesselIconLabelStyle.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF21A" });
            vesselIconLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("teal") });
            resources.Add("VesselIconLabelStyle", vesselIconLabelStyle);

            var assignmentFrameStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView));
            assignmentFrameStyle.BasedOn = (Style)GetStaticResource("FrameStyle");
            assignmentFrameStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(8d) });
            assignmentFrameStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            assignmentFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.ShadowProperty, Value = GetStaticResource("ShadowValue") });
            resources.Add("AssignmentFrameStyle", assignmentFrameStyle);

            var acceptedNextPlannedAssignmentTemplate = new DataTemplate(CreateAcceptedNextPlannedAssignmentView);
            resources.Add("AcceptedNextPlannedAssignmentTemplate", acceptedNextPlannedAssignmentTemplate);

            var upcomingAssignmentTemplate = new DataTemplate(CreateUpcomingAssignmentView);
            resources.Add("UpcomingAssignmentTemplate", upcomingAssignmentTemplate);

            var acceptedAssignmentTemplateSelector = new AcceptedAssignmentTemplateSelector
            {
                AcceptedNextAssignmentTemplate = (DataTemplate)GetStaticResource("AcceptedNextPlannedAssignmentTemplate"),
                UpcomingAssignmentTemplate = (DataTemplate)GetStaticResource("UpcomingAssignmentTemplate")
            };
            resources.Add("AcceptedAssignmentTemplateSelector", acceptedAssignmentTemplateSelector);
            Resources = resources;

            var titleGrid = new Grid
            {
                Margin = new Thickness(10d, 0d),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(10d, 0d, 0d, 0d)
                    : Device.Idiom == TargetIdiom.Tablet ? new Thickness(100d, 0d, 0d, 0d) : new Thickness(),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("PageToolbarTitleStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "PlannedAssignments");
            titleGrid.Children.Add(titleLabel);

            var titleButtonsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20d
            };
            Grid.SetColumn(titleButtonsStack, 1);

            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "PlannedAssignmentsPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = (string)GetStaticResource("FontAwesomeSolidFontFamily"),
                    Glyph = "\uF05A",
                    Size = 20d,
                    Color = Color.FromHex("#848484")
                }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, new Binding("SeafarerHelpPageCommand"));
            titleButtonsStack.Children.Add(helpButton);
            titleGrid.Children.Add(titleButtonsStack);
            NavigationPage.SetTitleView(this, titleGrid);

            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentStack = new StackLayout();

            var listView = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = (DataTemplate)GetStaticResource("AcceptedNextPlannedAssignmentTemplate"),
                SeparatorVisibility = SeparatorVisibility.None
            };
            listView.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SeparatorStyleProperty, Xamarin.Forms.PlatformConfiguration.iOSSpecific.SeparatorStyle.FullWidth);
            listView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlannedAssignmentsVisible") { FallbackValue = false });
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("PlannedAssignments"));
            var itemTappedBehavior = new EventToCommandBehavior
            {
                EventArgsParameterPath = "Item",
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("NavigateToAcceptedNextAssignmentDetailPageCommand"));
            listView.Behaviors.Add(itemTappedBehavior);
            contentStack.Children.Add(listView);

            var noRecordsLabel = new Label
            {
                IsVisible = false,
                Style = (Style)GetStaticResource("NoRecordMessageLabelStyle")
            };
            var noRecordsTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsPlannedAssignmentsVisible"),
                Value = "False"
            };
            noRecordsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            noRecordsTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Xamarin.Forms.Internals.DynamicResource("NoRecordsFound") });
            noRecordsLabel.Triggers.Add(noRecordsTrigger);
            contentStack.Children.Add(noRecordsLabel);

            var divider = new BoxView
            {
                Margin = new Thickness(0d, 5d, 0d, 40d),
                BackgroundColor = Color.White,
                Style = (Style)GetStaticResource("DividerBoxviewStyle")
            };
            contentStack.Children.Add(divider);
            mainGrid.Children.Add(contentStack);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            mainGrid.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = (Style)GetStaticResource("ProgressIndicatorStyle")
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            mainGrid.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.ShowFAQButtonProperty, new Binding("ShowFAQButton"));
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            mainGrid.Children.Add(guidancePopUp);

            PlannedAssignments = this;
            ListViewPlannedAssignments = listView;
            LabelNoRecordsMessage = noRecordsLabel;

            Content = mainGrid;
        }

        /// <summary>
        /// A page resource takes precedence over an application resource with the same key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
