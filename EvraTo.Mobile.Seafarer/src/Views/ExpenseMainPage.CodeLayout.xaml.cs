/*
 * Builds the expense main page's UI in code. InitializeComponent first fills the page's Resources
 * with converters, styles and templates, then sets a custom title view and lays out a three-row
 * grid. The middle row holds two tabs. Their captions, underlines and lists show or hide from the
 * single IsSelectedTab binding, one set directly and the other through the inversion converter.
 * The tab content is hidden while Busy shows the progress indicator. Named styles and colours come
 * from application-level resources through GetStaticResource, so those keys must exist before the
 * page is built.
 */
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class ExpenseMainPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Self-reference, assigned as the first step of InitializeComponent.
        /// </summary>
        private ExpenseMainPage ExpenseMainView;
        private Button ButtonAdd;
        private ProgressIndicator ControlActivityIndicator;
        private NavigationBar ControlNavigationBar;

        private void InitializeComponent()
        {
            ExpenseMainView = this;

            var booleanToImageSourceConverter = new BooleanToObjectConverter<ImageSource>
            {
                FalseObject = ImageSource.FromFile("IconFilter"),
                TrueObject = ImageSource.FromFile("IconFilterApply")
            };

            var infoLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetStaticResource("labelHeaderDarkGreenSize14")
            };
            infoLabelStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });

            string headerFontFamily = null;
            if (Device.RuntimePlatform == Device.Android)
                headerFontFamily = "HelveticaNeue";
            else if (Device.RuntimePlatform == Device.iOS)
                headerFontFamily = "HelveticaNeue-Bold";

            var headerLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetStaticResource("forgotPwdHeader")
            };
            headerLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
            headerLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 25d });
            headerLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = headerFontFamily });
            headerLabelStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });

            var shadowFrameStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView))
            {
                BasedOn = (Style)GetStaticResource("FrameStyle")
            };
            shadowFrameStyle.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.PancakeView.PancakeView.ShadowProperty,
                Value = GetStaticResource("ShadowValue")
            });

            var iconLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetStaticResource("solidFontAwesomeStyle")
            };
            iconLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            iconLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            iconLabelStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            iconLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            iconLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });

            Resources = new ResourceDictionary
            {
                { "dateConv", new TextToExpectedDateFormatConverter() },
                { "expenseStatusToColorConverter", new ExpenseStatusToColorConverter() },
                { "statusColorConv", new CurrentStatusToColorConverter() },
                { "BoolToImageSourceConverter", booleanToImageSourceConverter },
                { "InfoLabelStyle", infoLabelStyle },
                { "HeaderLabelStyle", headerLabelStyle },
                { "ShadowFrameStyle", shadowFrameStyle },
                { "FooterTemplate", new DataTemplate(CreateListFooterView) },
                { "IconLabelStyle", iconLabelStyle },
                { "placeholderTemplate", new ControlTemplate(CreateToggleHeaderView) },
                { "displayTemplate", new ControlTemplate(CreateToggleHeaderTemplate().CreateContent) },
                { "headerTemplate", new ControlTemplate(CreateSelectYearHeaderTemplate().CreateContent) },
                { "footerTemplate", CreateSelectorFooterTemplate() },
                { "HeaderControlTemplate", new ControlTemplate(LoadDataTemplate) }
            };

            NavigationPage.SetTitleView(this, CreateTitleView());

            var inversionConverter = (IValueConverter)GetStaticResource("booleanInversionConverter");
            var tealColor = (Color)GetStaticResource("teal");

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var contentStack = new StackLayout();
            contentStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy", converter: inversionConverter));
            Grid.SetRow(contentStack, 1);

            var tabsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(25, 15, 50, 0),
                Spacing = 35
            };

            var activeTab = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.Start };
            var activeTabTap = new TapGestureRecognizer();
            activeTabTap.SetBinding(TapGestureRecognizer.CommandProperty, "IsSelectedTabCommand");
            activeTab.GestureRecognizers.Add(activeTabTap);
            activeTab.Children.Add(CreateTabLabel("ActiveHeader", new Binding("IsSelectedTab"), tealColor));
            activeTab.Children.Add(CreateTabLabel("ActiveHeader", new Binding("IsSelectedTab", converter: inversionConverter), Color.Black));
            activeTab.Children.Add(CreateTabUnderline(new Binding("IsSelectedTab"), tealColor));
            tabsStack.Children.Add(activeTab);

            var historicTab = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.StartAndExpand };
            var historicTabTap = new TapGestureRecognizer();
            historicTabTap.SetBinding(TapGestureRecognizer.CommandProperty, "IsSelectedTabCommand");
            historicTab.GestureRecognizers.Add(historicTabTap);
            historicTab.Children.Add(CreateTabLabel("HistoricalHeader", new Binding("IsSelectedTab", converter: inversionConverter), tealColor));
            historicTab.Children.Add(CreateTabLabel("HistoricalHeader", new Binding("IsSelectedTab"), Color.Black));
            historicTab.Children.Add(CreateTabUnderline(new Binding("IsSelectedTab", converter: inversionConverter), tealColor));
            tabsStack.Children.Add(historicTab);

            contentStack.Children.Add(tabsStack);

            var activeListStack = new StackLayout
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            activeListStack.SetBinding(VisualElement.IsVisibleProperty, "IsSelectedTab");
            var activeExpensesList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(new ExpenseGroupTemplate { root = this }.LoadDataTemplate)
            };
            activeExpensesList.SetBinding(ItemsView.ItemsSourceProperty, "ActiveExpensesItems");
            activeListStack.Children.Add(activeExpensesList);
            contentStack.Children.Add(activeListStack);

            var historicListStack = new StackLayout
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            historicListStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelectedTab", converter: inversionConverter));
            var historicExpensesList = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(new ExpenseGroupTemplate { root = this }.LoadDataTemplate)
            };
            historicExpensesList.SetBinding(ItemsView.ItemsSourceProperty, "HistoricExpensesItems");
            historicListStack.Children.Add(historicExpensesList);
            contentStack.Children.Add(historicListStack);

            mainGrid.Children.Add(contentStack);

            var overviewLabel = new Label
            {
                Margin = new Thickness(10),
                FontSize = 25,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)GetStaticResource("solidFontAwesomeStyle"),
                Text = "\uF080",
                TextColor = tealColor,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(overviewLabel, 1);
            var overviewTap = new TapGestureRecognizer();
            overviewTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateExpenseOverviewCommand");
            overviewLabel.GestureRecognizers.Add(overviewTap);
            mainGrid.Children.Add(overviewLabel);

            ButtonAdd = new Button
            {
                Style = (Style)GetStaticResource("AddFloatingButtonStyle"),
                TextColor = Color.White
            };
            ButtonAdd.SetBinding(Button.CommandProperty, "NavigateAddExpenseCommand");
            ButtonAdd.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            Grid.SetRow(ButtonAdd, 1);
            mainGrid.Children.Add(ButtonAdd);

            var guidancePopUp = new CustomCMSGuidancePopUpView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.ShowFAQButtonProperty, "ShowFAQButton");
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            Grid.SetRow(guidancePopUp, 1);
            mainGrid.Children.Add(guidancePopUp);

            ControlActivityIndicator = new ProgressIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)GetStaticResource("activityIndicator"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            ControlActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            Grid.SetRow(ControlActivityIndicator, 1);
            mainGrid.Children.Add(ControlActivityIndicator);

            ControlNavigationBar = new NavigationBar();
            Grid.SetRow(ControlNavigationBar, 2);
            mainGrid.Children.Add(ControlNavigationBar);

            Content = mainGrid;
        }

        private View CreateTitleView()
        {
            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                }
            };

            // Left offset for the title depends on the device: 30 on phones, 200 on tablets, and
            // zero (the default Thickness) for any other idiom.
            Thickness titleMargin;
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    titleMargin = new Thickness(30, 0, 0, 0);
                    break;
                case TargetIdiom.Tablet:
                    titleMargin = new Thickness(200, 0, 0, 0);
                    break;
                default:
                    titleMargin = default(Thickness);
                    break;
            }

            var titleLabel = new Label
            {
                Margin = titleMargin,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // A dynamic resource keyed "Expense" supplies the text, so it follows changes to that
            // entry at runtime.
            titleLabel.SetDynamicResource(Label.TextProperty, "Expense");
            titleGrid.Children.Add(titleLabel);

            var actionsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            // Column 1 is the 40-star column, so the help action sits in the right 40% of the
            // title width.
            Grid.SetColumn(actionsStack, 1);

            // CommandParameter hands the page name "ExpenseMainPage" to SeafarerHelpPageCommand.
            var helpButton = new ImageButton
            {
                BackgroundColor = Color.White,
                CommandParameter = "ExpenseMainPage",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = (string)GetStaticResource("FontAwesomeSolidFontFamily"),
                    Glyph = "\uF05A",
                    Size = 20,
                    Color = Color.FromRgb(132, 132, 132)
                }
            };
            helpButton.SetBinding(ImageButton.CommandProperty, "SeafarerHelpPageCommand");
            actionsStack.Children.Add(helpButton);

            titleGrid.Children.Add(actionsStack);
            return titleGrid;
        }

        /// <summary>
        /// Each tab adds two of these captions with opposite visibility bindings, teal for the
        /// selected state and black otherwise.
        /// </summary>
        private static Label CreateTabLabel(string textPath, Binding visibilityBinding, Color textColor)
        {
            var label = new Label
            {
                Margin = new Thickness(0, 0, 0, 4),
                Style = (Style)GetStaticResource("InterSemiBoldBaseFontLabel"),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = textColor,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);
            // The text comes from the view-model path passed in (ActiveHeader or
            // HistoricalHeader), not from a literal.
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        /// <summary>
        /// The 3-unit bar under a tab uses the same visibility binding as that tab's teal caption.
        /// </summary>
        private static BoxView CreateTabUnderline(Binding visibilityBinding, Color color)
        {
            var underline = new BoxView
            {
                BackgroundColor = color,
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            underline.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);
            return underline;
        }

        /// <summary>
        /// Looks in Application.Current.Resources, not in the page's own Resources dictionary, so
        /// keys such as "teal" must be defined at app level.
        /// </summary>
        private static object GetStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
