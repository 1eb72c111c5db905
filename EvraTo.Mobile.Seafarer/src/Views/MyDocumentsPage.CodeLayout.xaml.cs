/*
 * Builds the whole My Documents page in code. Page-local converters and styles are registered
 * first, then the title bar with the filter toggle, then a three-row grid holding the filter
 * summary, the document list, the navigation bar and the busy and status overlays. A filter and
 * sort panel spans all three rows. Bindings to the view model switch these parts on and off:
 * IsViewPopupOpen shows the panel and hides the scroll view with the list. Document cards come
 * from LoadDocumentItemTemplate, and styles are looked up through GetStaticResource.
 */
using System;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class MyDocumentsPage : BaseViewMasterDetail
    {
        /// <summary>
        /// Holds the page itself, so item templates can reach the page's BindingContext while each
        /// item's own context is a document.
        /// </summary>
        private MyDocumentsPage MyDocumentsBaseView;

        /// <summary>
        /// Page resources must be added before the controls below look up page keys such as
        /// DocumentFrameStyle. The BasedOn styles are resolved from application resources, since
        /// the new dictionary does not hold them yet.
        /// </summary>
        private void InitializeComponent()
        {
            MyDocumentsBaseView = this;
            if (StyleId == null)
                StyleId = "MyDocumentsBaseView";

            Resources = new ResourceDictionary();
            Resources.Add("StringToBoolConv", new StringToBoolConverter());
            Resources.Add("booleanInversionConv", new BooleanInversionConverter());
            Resources.Add("nullToBoolean", new NullValueToBoolConverter());
            Resources.Add("ClickHereLabelStyle", new Style(typeof(Label))
            {
                BasedOn = (Style)GetStaticResource("labelHeaderDarkGreenSize14"),
                Setters =
                {
                    new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            });
            Resources.Add("DocumentFrameStyle", new Style(typeof(PancakeView))
            {
                BasedOn = (Style)GetStaticResource("FrameStyle"),
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10, 20, 5) },
                    new Setter { Property = PancakeView.CornerRadiusProperty, Value = new CornerRadius(5) },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = PancakeView.ShadowProperty, Value = GetStaticResource("ShadowValue") },
                }
            });

            AutomationId = "MyDocumentsPage";
            BackgroundColor = Color.White;

            // Title bar
            var titleGrid = new Grid
            {
                Margin = new Thickness(10, 0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

            var titleLabel = new Label
            {
                Margin = Device.Idiom == TargetIdiom.Tablet
                    ? new Thickness(170, 0, 0, 0)
                    : Device.Idiom == TargetIdiom.Phone ? new Thickness(15, 0, 0, 0) : default(Thickness),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Style = (Style)GetStaticResource("PageToolbarTitleStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(Label.TextProperty, "DocAndCert");
            titleLabel.FontSize = ProvideScreenSize(titleLabel, Label.FontSizeProperty, "14", "15", "16", "17");
            titleGrid.Children.Add(titleLabel);

            var titleActions = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            Grid.SetColumn(titleActions, 1);

            var filterButton = new ImageButton
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            filterButton.SetBinding(ImageButton.CommandProperty, new Binding("ToggleAdvanceFilterCommand"));
            filterButton.SetBinding(ImageButton.SourceProperty, new Binding("FilterImageSource"));
            titleActions.Children.Add(filterButton);
            titleGrid.Children.Add(titleActions);

            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var mainGrid = new Grid
            {
                BackgroundColor = new Color(0.9372549057006836, 0.9372549057006836, 0.9372549057006836, 1d),
                RowSpacing = 0
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var mainLayout = new StackLayout
            {
                Margin = new Thickness(20, 5, 20, 0),
                AutomationId = "MainLayout"
            };

            var filterInfoLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0)
            };

            var filterByLabel = new Label
            {
                AutomationId = "FilterBy",
                FontFamily = "InterSemiBold",
                Style = (Style)GetStaticResource("LabelSmallStyle")
            };
            filterByLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var filteredBySpan = new Span();
            filteredBySpan.SetDynamicResource(Span.TextProperty, "FilteredByWithColon");
            var selectedFilterSpan = new Span();
            selectedFilterSpan.SetBinding(Span.TextProperty, new Binding("SelectedFilter"));
            var filterByText = new FormattedString();
            filterByText.Spans.Add(filteredBySpan);
            filterByText.Spans.Add(selectedFilterSpan);
            filterByLabel.FormattedText = filterByText;
            filterInfoLayout.Children.Add(filterByLabel);

            var messageLabel = new Label
            {
                AutomationId = "Message",
                FontAttributes = FontAttributes.Italic,
                FontFamily = "RobotoItalic",
                Style = (Style)GetStaticResource("LabelSmallStyle")
            };
            messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDataLoaded"));
            messageLabel.SetBinding(Label.TextProperty, new Binding("SelectedFilterMessage"));
            filterInfoLayout.Children.Add(messageLabel);
            mainLayout.Children.Add(filterInfoLayout);

            var noInfoLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                AutomationId = "NoInfoLabel",
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            noInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DocumentsNotAvailable"));
            noInfoLabel.SetDynamicResource(Label.TextProperty, "NoDocumentMessage");
            Grid.SetRow(noInfoLabel, 1);
            mainLayout.Children.Add(noInfoLabel);
            mainGrid.Children.Add(mainLayout);

            var mainScrollView = new ScrollView
            {
                Margin = new Thickness(0, 10, 0, 0),
                AutomationId = "MainLayoutScrollView",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainScrollView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsViewPopupOpen", converter: (IValueConverter)GetStaticResource("booleanInversionConverter")));
            Grid.SetRow(mainScrollView, 1);

            var detailsList = new CollectionView
            {
                Margin = new Thickness(0, 0, 0, 70),
                AutomationId = "DetailsList",
                SelectionMode = SelectionMode.None,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                ItemTemplate = new DataTemplate(LoadDocumentItemTemplate)
            };
            detailsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDataLoaded"));
            detailsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("MyDocumentsList"));
            Grid.SetRow(detailsList, 1);
            mainScrollView.Content = detailsList;
            mainGrid.Children.Add(mainScrollView);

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
                Style = (Style)GetStaticResource("activityIndicator")
            };
            progressIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
            Grid.SetRow(progressIndicator, 1);
            mainGrid.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            Grid.SetRowSpan(guidancePopUp, 1);
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, new Binding("HtmlContent"));
            mainGrid.Children.Add(guidancePopUp);

            var statusIndicator = new SeafarerStatusPageView
            {
                AutomationId = "StatusIndicator"
            };
            statusIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("StatusVisibility", BindingMode.TwoWay));
            statusIndicator.Style = (Style)GetStaticResource("activityIndicator");
            Grid.SetRow(statusIndicator, 1);
            mainGrid.Children.Add(statusIndicator);

            // Filter panel
            var filterPanel = new PancakeView
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            filterPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsViewPopupOpen"));
            Grid.SetRow(filterPanel, 0);
            Grid.SetRowSpan(filterPanel, 3);

            var filterPanelLayout = new StackLayout
            {
                Margin = new Thickness(18, 0, 25, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var filterHeader = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var filterDocumentsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)GetStaticResource("BaseLabelBoldStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            filterDocumentsLabel.FontSize = ProvideScreenSize(filterDocumentsLabel, Label.FontSizeProperty, "15", "16", "17", "18");
            filterDocumentsLabel.SetDynamicResource(Label.TextProperty, "FilterDocuments");
            filterDocumentsLabel.TextColor = (Color)GetStaticResource("MarineBlack");
            filterHeader.Children.Add(filterDocumentsLabel);

            var closeFrame = new Frame
            {
                Padding = new Thickness(0, 10),
                HasShadow = false,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CloseViewMorePopCommand"));
            closeFrame.GestureRecognizers.Add(closeTap);

            var closeIcon = new SvgIcon
            {
                ColorValue = (Color)GetStaticResource("MarineBlack"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = (ImageSource)"resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.Cross.svg",
                VerticalOptions = LayoutOptions.Center
            };
            closeIcon.HeightRequest = ProvideScreenSize(closeIcon, VisualElement.HeightRequestProperty, "15", "13", "17", "18");
            closeFrame.Content = closeIcon;
            filterHeader.Children.Add(closeFrame);
            filterPanelLayout.Children.Add(filterHeader);

            var filterOptions = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            };
            filterOptions.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DocumentFilterOptionList"));
            BindableLayout.SetItemTemplate(filterOptions, new DataTemplate(LoadFilterOptionTemplate));
            filterPanelLayout.Children.Add(filterOptions);

            var sortHeader = new StackLayout
            {
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var orderByLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)GetStaticResource("BaseLabelBoldStyle"),
                VerticalOptions = LayoutOptions.Center
            };
            orderByLabel.FontSize = ProvideScreenSize(orderByLabel, Label.FontSizeProperty, "15", "16", "17", "18");
            orderByLabel.SetDynamicResource(Label.TextProperty, "Orderby");
            orderByLabel.TextColor = (Color)GetStaticResource("MarineBlack");
            sortHeader.Children.Add(orderByLabel);
            filterPanelLayout.Children.Add(sortHeader);

            var sortOptions = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            };
            sortOptions.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("DocumentSortOptionList"));
            BindableLayout.SetItemTemplate(sortOptions, new DataTemplate(LoadSortOptionTemplate));
            filterPanelLayout.Children.Add(sortOptions);

            var buttonsLayout = new StackLayout
            {
                Margin = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(buttonsLayout, 3);

            var resetButton = new Button
            {
                Style = (Style)GetStaticResource("BaseButtonsStyle"),
                Padding = new Thickness(15, 5),
                BackgroundColor = Color.Transparent,
                BorderWidth = 1,
                CornerRadius = 3,
                HeightRequest = 35,
                WidthRequest = 80
            };
            resetButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            resetButton.SetBinding(Button.CommandProperty, new Binding("ResetFilterCommand"));
            resetButton.SetDynamicResource(Button.TextProperty, "Reset");
            resetButton.SetDynamicResource(Button.TextColorProperty, "PrimaryColor");
            buttonsLayout.Children.Add(resetButton);

            var applyButton = new Button
            {
                Padding = new Thickness(15, 5),
                BorderWidth = 1,
                CornerRadius = 3,
                HeightRequest = 35,
                TextColor = Color.White,
                WidthRequest = 80
            };
            applyButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
            applyButton.SetDynamicResource(Button.BorderColorProperty, "PrimaryColor");
            applyButton.SetBinding(Button.CommandProperty, new Binding("ApplyFilterCommand"));
            applyButton.SetDynamicResource(Button.TextProperty, "Apply");

            var normalState = new VisualState { Name = "Normal" };
            normalState.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.WhiteSmoke });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(disabledState);
            var visualStateGroups = new VisualStateGroupList();
            visualStateGroups.Add(commonStates);
            var applyButtonStyle = new Style(typeof(Button));
            applyButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = visualStateGroups });
            applyButton.Style = applyButtonStyle;
            buttonsLayout.Children.Add(applyButton);
            filterPanelLayout.Children.Add(buttonsLayout);

            filterPanel.Content = filterPanelLayout;
            mainGrid.Children.Add(filterPanel);

            Content = mainGrid;
        }

        /// <summary>
        /// One card per document: its name, country, dates and validation status, with a Download
        /// link and an Upload link (shown for a missing scan) that run the page's commands with the
        /// document.
        /// </summary>
        private object LoadDocumentItemTemplate()
        {
            // Builds a "Caption: value" label whose caption text follows a dynamic resource key.
            // The label is hidden when the bound value is null.
            Label Line(string captionKey, Binding value)
            {
                var caption = new Span();
                caption.SetDynamicResource(Span.TextProperty, captionKey);
                var text = new Span();
                text.SetBinding(Span.TextProperty, value);
                var label = new Label
                {
                    Style = (Style)GetStaticResource("LabelSmallStyle"),
                    FormattedText = new FormattedString { Spans = { caption, new Span { Text = ": " }, text } }
                };
                // Only the path is reused here, so a stringFormat on the value binding does not
                // affect the null check.
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding(value.Path, converter: (IValueConverter)GetStaticResource("nullToBoolean")));
                return label;
            }

            Label Link(string automationId, string textKey, string commandPath)
            {
                var link = new Label
                {
                    AutomationId = automationId,
                    Style = (Style)GetStaticResource("ClickHereLabelStyle"),
                    TextColor = (Color)GetStaticResource("MarineBlack")
                };
                link.SetDynamicResource(Label.TextProperty, textKey);
                var tap = new TapGestureRecognizer();
                // The item's context is the document, so the command is found on the page's
                // BindingContext; the "." binding passes the document itself as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + commandPath, source: MyDocumentsBaseView));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                link.GestureRecognizers.Add(tap);
                return link;
            }

            var name = new Label
            {
                AutomationId = "DocumentName",
                FontAttributes = FontAttributes.Bold,
                Style = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            name.SetBinding(Label.TextProperty, new Binding("DocumentName"));

            // IsMissingScan picks exactly one link: when true only Upload shows, when false only
            // Download.
            var download = Link("DownloadLink", "Download", "DownloadTapCommand");
            download.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMissingScan", converter: (IValueConverter)GetStaticResource("booleanInversionConv")));
            var upload = Link("UploadLink", "Upload", "NavigateToUploadDocumentCommand");
            upload.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMissingScan"));

            var card = new PancakeView
            {
                Padding = new Thickness(15, 10),
                Style = (Style)GetStaticResource("DocumentFrameStyle"),
                Content = new StackLayout
                {
                    Spacing = 4,
                    Children =
                    {
                        name,
                        Line("Country", new Binding("CountryIssue")),
                        Line("IssueDate", new Binding("IssueDate", stringFormat: "{0:dd MMM yyyy}")),
                        Line("Expires", new Binding("ExpiryDate", stringFormat: "{0:dd MMM yyyy}")),
                        Line("VALIDATION", new Binding("ValidationStatus")),
                        new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20, Children = { download, upload } }
                    }
                }
            };
            return card;
        }

        private object GetStaticResource(string key)
        {
            // Looks in the page dictionary first, then in application resources, whose indexer
            // throws on a key that is in neither.
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }

        /// <summary>
        /// Picks one of four size strings for the current screen category through the OnScreenSize
        /// markup extension. For example, the title label passes 14, 15, 16 and 17 and gets one of
        /// them back as a double.
        /// </summary>
        private double ProvideScreenSize(BindableObject target, BindableProperty property, string defaultSize, string medium, string large, string extraLarge)
        {
            var screenSize = new OnScreenSize
            {
                DefaultSize = defaultSize,
                Medium = medium,
                Large = large,
                ExtraLarge = extraLarge
            };
            var serviceProvider = new XamlServiceProvider();
            // The target object and property are given to the extension as if it were applied from
            // XAML, with the page next in the parent chain.
            serviceProvider.Add(typeof(IProvideValueTarget),
                new SimpleValueTargetProvider(new object[] { target, this }, property, (INameScope)null));
            return (double)((IMarkupExtension)screenSize).ProvideValue(serviceProvider);
        }
    }
}
