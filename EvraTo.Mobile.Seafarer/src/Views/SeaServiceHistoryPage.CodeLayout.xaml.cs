/*
 * Builds the page's view tree in code: a grid layering a header and bound list, a bottom bar, a
 * busy indicator and a guidance popup. Page-level converters and styles are registered first, so
 * later style lookups can find them.
 */
using Prism.Mvvm;
using EvraTo.Mobile.Seafarer.Converters;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class SeaServiceHistoryPage : BaseView
    {
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("SeaServiceHistoryBaseView", this);
            if (StyleId == null)
                StyleId = "SeaServiceHistoryBaseView";
            SeaServiceHistoryBaseView = this;

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("booleanInversionConv", new BooleanInversionConverter());
            resources.Add("dateConv", new TextToExpectedDateFormatConverter());
            resources.Add("StringToBoolConv", new StringToBoolConverter());

            var clickHereLabelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)GetStaticResource("labelHeaderDarkGreenSize16")
            };
            clickHereLabelStyle.Setters.Add(new Setter
            {
                Property = Label.TextDecorationsProperty,
                Value = TextDecorations.Underline
            });
            resources.Add("ClickHereLabelStyle", clickHereLabelStyle);

            var shadowFrameStyle = new Style(typeof(Xamarin.Forms.PancakeView.PancakeView))
            {
                BasedOn = (Style)GetStaticResource("FrameStyle")
            };
            shadowFrameStyle.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.PancakeView.PancakeView.ShadowProperty,
                Value = GetStaticResource("ShadowValue")
            });
            resources.Add("ShadowFrameStyle", shadowFrameStyle);

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            AutomationId = "SeaServiceHistoryPage";

            var pageLayout = new Grid
            {
                AutomationId = "PageLayout",
                Style = (Style)GetStaticResource("pageLayout")
            };

            var mainLayout = new StackLayout
            {
                AutomationId = "PageLayout",
                Style = (Style)GetStaticResource("mainLayout")
            };

            var topBackNavigationView = new TopBackNavigationView();
            topBackNavigationView.SetValue(TopBackNavigationView.IsBackVisibleProperty, true);
            topBackNavigationView.SetValue(TopBackNavigationView.HelpCommandParameterProperty, "SeaServiceHistoryPage");
            topBackNavigationView.SetValue(TopBackNavigationView.IsContactUsVisibleProperty, true);
            topBackNavigationView.SetValue(TopBackNavigationView.IsInfoIconVisibleProperty, true);
            mainLayout.Children.Add(topBackNavigationView);

            var detailsList = new ListView
            {
                Margin = new Thickness(0, 0, 0, 70),
                AutomationId = "DetailsList",
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                HeaderTemplate = new DataTemplate(CreateHeaderTemplate),
                ItemTemplate = new DataTemplate(CreateItemTemplate)
            };
            detailsList.SetBinding(ListView.HeaderProperty, ".");
            detailsList.SetBinding(ListView.ItemsSourceProperty, "SeaServiceHistoryList");
            mainLayout.Children.Add(detailsList);

            pageLayout.Children.Add(mainLayout);

            var navigationBar = new NavigationBar
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            pageLayout.Children.Add(navigationBar);

            var progressIndicator = new ProgressIndicator
            {
                AutomationId = "ActivityIndicator"
            };
            progressIndicator.SetBinding(IsVisibleProperty, "Busy");
            progressIndicator.Style = (Style)GetStaticResource("activityIndicator");
            pageLayout.Children.Add(progressIndicator);

            var guidancePopUp = new CustomCMSGuidancePopUpView();
            guidancePopUp.SetBinding(CustomCMSGuidancePopUpView.CmsGuidanceHtmlContentProperty, "HtmlContent");
            pageLayout.Children.Add(guidancePopUp);

            Content = pageLayout;
        }

        private object GetStaticResource(string key)
        {
            // Keys found on the page win; otherwise the application dictionary's indexer is used,
            // which throws if the key is missing there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
