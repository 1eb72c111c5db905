/*
 * Builds the page in code: local styles and templates, a toolbar with filter, sort and help
 * buttons, a bound document list, and overlay views.
 */
using System.Web;
using Telerik.XamarinForms.Primitives;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class DocumentAndCertPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Looks up the application-level dictionary, not the page's own one, which holds the base
        /// styles.
        /// </summary>
        private static object GetAppResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("StringToBoolConv", new StringToBoolConverter());
            resources.Add("booleanInversionConv", new BooleanInversionConverter());

            var clickHereLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetAppResource("labelHeaderDarkGreenSize16")
            };
            clickHereLabelStyle.Setters.Add(new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline });
            clickHereLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("ClickHereLabelStyle", clickHereLabelStyle);

            var infoLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetAppResource("labelHeaderDarkGreenSize14")
            };
            infoLabelStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            resources.Add("InfoLabelStyle", infoLabelStyle);

            var shadowFrameStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView))
            {
                BasedOn = (Style)GetAppResource("FrameStyle")
            };
            shadowFrameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.PancakeView.PancakeView.ShadowProperty, Value = GetAppResource("ShadowValue") });
            resources.Add("ShadowFrameStyle", shadowFrameStyle);

            DataTemplate filterTemplate = null;
            filterTemplate = new DataTemplate(() => new FilterTemplateLoader
            {
                parentValues = new object[] { filterTemplate, resources, this },
                root = this
            }.LoadDataTemplate());
            resources.Add("FilterTemplate", filterTemplate);

            DataTemplate sortTemplate = null;
            sortTemplate = new DataTemplate(() => new SortTemplateLoader
            {
                parentValues = new object[] { sortTemplate, resources, this },
                root = this
            }.LoadDataTemplate());
            resources.Add("SortTemplate", sortTemplate);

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
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(30, 0, 0, 0), Tablet = new Thickness(200, 0, 0, 0) },
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetAppResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "Attachments");
            titleGrid.Children.Add(titleLabel);

            var toolbarButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            Grid.SetColumn(toolbarButtons, 1);

            var iconColor = Color.FromHex("#848484");
            var iconFontFamily = (string)GetAppResource("FontAwesomeSolidFontFamily");

            var filterButton = new ImageButton
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource { FontFamily = iconFontFamily, Glyph = "\uF0B0", Size = 20, Color = iconColor }
            };
            filterButton.Clicked += FilterItem_Clicked;
            toolbarButtons.Children.Add(filterButton);

            var sortButton = new ImageButton
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource { FontFamily = iconFontFamily, Glyph = "\uF160", Size = 20, Color = iconColor }
            };
            sortButton.Clicked += SortItem_Clicked;
            toolbarButtons.Children.Add(sortButton);

            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "DocumentAndCertPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource { FontFamily = iconFontFamily, Glyph = "\uF05A", Size = 20, Color = iconColor }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, "SeafarerHelpPageCommand");
            toolbarButtons.Children.Add(helpButton);

            titleGrid.Children.Add(toolbarButtons);
            NavigationPage.SetTitleView(this, titleGrid);

            // Page layout
            var mainGrid = new Grid
            {
                AutomationId = "PageLayout",
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Style = (Style)GetAppResource("pageLayout")
            };

            var popup = new RadPopup
            {
                ContentTemplate = filterTemplate,
                OutsideBackgroundColor = Color.FromRgba(0, 0, 0, 111),
                Placement = PlacementMode.Center
            };
            Grid.SetRowSpan(popup, 3);
            RadPopup.SetPopup(mainGrid, popup);

            DocumentAndCert = this;
            PopupView = popup;

            var contentLayout = new StackLayout
            {
                AutomationId = "PageLayout",
                Style = (Style)GetAppResource("mainLayout")
            };
            Grid.SetRow(contentLayout, 1);

            var documentsList = new ListView
            {
                Margin = new Thickness(5, 10),
                AutomationId = "DetailsList",
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None
            };
            documentsList.SetBinding(ListView.ItemsSourceProperty, "MyDocumentsList");

            DataTemplate documentTemplate = null;
            documentTemplate = new DataTemplate(() => new DocumentTemplateLoader
            {
                parentValues = new object[] { documentTemplate, documentsList, contentLayout, mainGrid, this },
                root = this
            }.LoadDataTemplate());
            documentsList.ItemTemplate = documentTemplate;

            contentLayout.Children.Add(documentsList);
            mainGrid.Children.Add(contentLayout);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(navigationBar, 2);
            mainGrid.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator",
                Style = (Style)GetAppResource("activityIndicator")
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            Grid.SetRowSpan(progressIndicator, 2);
            mainGrid.Children.Add(progressIndicator);

            var guidancePopup = new CustomCMSGuidancePopUpView();
            guidancePopup.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            Grid.SetRowSpan(guidancePopup, 2);
            mainGrid.Children.Add(guidancePopup);

            var statusView = new SeafarerStatusPageView
            {
                AutomationId = "StatusIndicator",
                Style = (Style)GetAppResource("activityIndicator")
            };
            statusView.SetBinding(VisualElement.IsVisibleProperty, new Binding("StatusVisibility", BindingMode.TwoWay));
            Grid.SetRowSpan(statusView, 2);
            mainGrid.Children.Add(statusView);

            Content = mainGrid;
        }
    }
}
