/*
 * Builds in code the view for one appraisal group: an expander whose header shows the group's
 * title and description, and whose body lists the group's questions. Each control binds to the
 * group item that is its binding context. Expansion state and the two header icons follow
 * ShowQuestion, while Title, Description and ApprasialsQuestionList fill the rest. Styles, colors,
 * fonts and the converter come from FindResource, and spacing differs by platform through
 * OnPlatformThickness. Font sizes are resolved per screen size by ScreenSize, which runs the
 * OnScreenSize markup extension by hand.
 */
using EvraTo.Mobile.Seafarer.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using EvraTo.Mobile.Seafarer.ViewModels;
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Extension;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Events;
using Prism.Services;
using Telerik.XamarinForms.Common;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppraisalDetailsPage : BaseViewMasterDetail
    {
        public AppraisalDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call builds a fresh control tree with its own controls. Only the Expander_Tapped
        /// handler is shared between the groups built this way.
        /// </summary>
        private View CreateAppraisalGroupView()
        {
            var expander = new Xamarin.CommunityToolkit.UI.Views.Expander
            {
                Margin = OnPlatformThickness(new Thickness(0, 0, 0, 6), new Thickness(0, 10, 0, 0)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Expansion state follows the item's ShowQuestion, the same property that decides
            // which of the two header icons below is visible.
            expander.SetBinding(Xamarin.CommunityToolkit.UI.Views.Expander.IsExpandedProperty, "ShowQuestion");
            // The group's Title becomes the expander's command parameter.
            expander.SetBinding(Xamarin.CommunityToolkit.UI.Views.Expander.CommandParameterProperty, "Title");
            expander.Tapped += Expander_Tapped;

            var header = new Xamarin.Forms.PancakeView.PancakeView
            {
                BackgroundColor = Color.White,
                Margin = OnPlatformThickness(new Thickness(0), new Thickness(15, 0, 15, 0)),
                Padding = OnPlatformThickness(new Thickness(0, 0, 0, 5), new Thickness(0, 0, 0, 12))
            };

            var headerContent = new StackLayout
            {
                Spacing = 0
            };

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(18, 16, 35, 7)
            };

            var titleLabel = new Label
            {
                Style = (Style)FindResource("BaseLabelBoldStyle")
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            // The size is resolved once, here, against the current screen. For example, it is 15
            // on a Small screen and 18 on an ExtraLarge one, and it is not rebound later.
            titleLabel.FontSize = ScreenSize(new OnScreenSize
            {
                Small = "15",
                ExtraSmall = "14",
                DefaultSize = "15",
                Medium = "16",
                Large = "17",
                ExtraLarge = "18"
            }, titleLabel, Label.FontSizeProperty);
            titleRow.Children.Add(titleLabel);

            var expandedIcon = new Label
            {
                Text = "\uF078",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("tealBlue2"),
                FontFamily = (string)FindResource("FontAwesomeSolidFontFamily")
            };
            // This icon is visible while ShowQuestion is true.
            expandedIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowQuestion");
            expandedIcon.FontSize = ScreenSize(new OnScreenSize
            {
                DefaultSize = "14",
                ExtraSmall = "13",
                Small = "14",
                Medium = "15",
                Large = "16",
                ExtraLarge = "18"
            }, expandedIcon, Label.FontSizeProperty);
            titleRow.Children.Add(expandedIcon);

            var collapsedIcon = new Label
            {
                Text = "\uF077",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("tealBlue2"),
                FontFamily = (string)FindResource("FontAwesomeSolidFontFamily")
            };
            // This uses the same ShowQuestion path as expandedIcon, but the value passes through
            // booleanInversionConverter before it sets IsVisible.
            collapsedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowQuestion", converter: (IValueConverter)FindResource("booleanInversionConverter")));
            collapsedIcon.FontSize = ScreenSize(new OnScreenSize
            {
                DefaultSize = "14",
                ExtraSmall = "13",
                Small = "14",
                Medium = "15",
                Large = "16",
                ExtraLarge = "18"
            }, collapsedIcon, Label.FontSizeProperty);
            titleRow.Children.Add(collapsedIcon);

            headerContent.Children.Add(titleRow);

            var descriptionLabel = new Label
            {
                FontAttributes = FontAttributes.Italic,
                Margin = new Thickness(18, 0, 35, 0)
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.FontSize = ScreenSize(new OnScreenSize
            {
                Small = "10",
                ExtraSmall = "9",
                DefaultSize = "10",
                Medium = "11",
                Large = "12",
                ExtraLarge = "13"
            }, descriptionLabel, Label.FontSizeProperty);
            headerContent.Children.Add(descriptionLabel);

            header.Content = headerContent;
            expander.Header = header;

            // On iOS the body is moved up by 50 units, so it overlaps the bottom of the header.
            // Android uses no offset.
            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = OnPlatformThickness(new Thickness(0), new Thickness(0, -50, 0, 0)),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var questionList = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEFEF")
            };
            // The question list takes its items from the group's ApprasialsQuestionList property.
            questionList.SetBinding(BindableLayout.ItemsSourceProperty, "ApprasialsQuestionList");
            // The DataTemplate calls CreateAppraisalQuestionView to build the view for each item
            // in that list.
            BindableLayout.SetItemTemplate(questionList, new DataTemplate(CreateAppraisalQuestionView));
            content.Children.Add(questionList);

            expander.Content = content;
            return expander;
        }

        /// <summary>
        /// Looks in the page's own Resources first, so a page-level key overrides an application
        /// key with the same name. When the page has no match, it falls back to
        /// Application.Current.Resources.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Chooses the Android or iOS thickness from Device.RuntimePlatform. Any other platform
        /// gets a zero Thickness, so, for example, the header margin becomes 0 instead of 15 on the
        /// left and right.
        /// </summary>
        private static Thickness OnPlatformThickness(Thickness android, Thickness iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return default(Thickness);
            }
        }

        /// <summary>
        /// Evaluates an OnScreenSize markup extension outside XAML. It does this by supplying the
        /// IProvideValueTarget service, which names the target object and property being set. The
        /// result is unboxed to double, so the title's settings give 16 on a Medium screen.
        /// </summary>
        private static double ScreenSize(OnScreenSize size, BindableObject target, BindableProperty property)
        {
            var services = new XamlServiceProvider();
            services.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { target }, property, null));
            return (double)((IMarkupExtension)size).ProvideValue(services);
        }
    }
}
