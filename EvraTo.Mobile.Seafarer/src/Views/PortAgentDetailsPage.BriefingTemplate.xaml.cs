/*
 * Sets up the port agent details page: its title, the sizing of its two popups, and an item
 * template for briefing records that is built in code. The constructor sets the page title and
 * copies it to the master when one is attached. CreateBriefingTemplate returns a DataTemplate
 * whose factory builds a card for each item. Each card has a title chosen by IsAddedInOffice and
 * three caption/value rows from CreateBriefingDetailRow. Styles and colours for both come through
 * FindResource, which checks page resources before application ones.
 */
using Prism.Navigation;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.UserSetting;
using EvraTo.Mobile.Seafarer.Helpers;
using Plugin.Connectivity;
using Prism;
using Prism.Ioc;
using FFImageLoading.Helpers;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.CustomControls.PopUp;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PortAgentDetailsPage : BaseViewMasterDetail
    {
        public PortAgentDetailsPage()
        {
            InitializeComponent();
            Title = MenuTitles.PortAgentDetails;
            // CommonMaster may be null, so the shared header title is updated only when a master
            // is present.
            if (CommonMaster != null)
            {
                CommonMaster.CurrentPageTitle = Title;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Both popups get the full page width and height. If either is still null, neither one
            // is resized. The base call runs afterwards, with the new size requests already in
            // place.
            if (this.PopUp != null && this.PopUp2 != null)
            {
                this.PopUp.WidthRequest = width;
                this.PopUp.HeightRequest = height;
                this.PopUp2.WidthRequest = width;
                this.PopUp2.HeightRequest = height;
            }
            base.OnSizeAllocated(width, height);
        }

        private DataTemplate CreateBriefingTemplate()
        {
            // The lambda runs once per bound item, so each item gets its own labels, triggers and
            // card, and the resources are looked up again each time.
            return new DataTemplate(() =>
            {
                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)FindResource("MarineBlack"),
                    FontSize = 20d
                };

                // The two triggers set the title from IsAddedInOffice: a "False" match shows the
                // on-board caption and a "True" match shows the on-shore one. If neither matches,
                // the title keeps its default empty text.
                var onBoardTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsAddedInOffice"),
                    Value = "False"
                };
                onBoardTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "OnBoard Briefing" });
                titleLabel.Triggers.Add(onBoardTrigger);

                var onShoreTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsAddedInOffice"),
                    Value = "True"
                };
                onShoreTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "OnShore Briefing" });
                titleLabel.Triggers.Add(onShoreTrigger);

                var content = new StackLayout
                {
                    Spacing = 0d,
                    Margin = new Thickness(15d, 10d, 12d, 10d)
                };
                content.Children.Add(titleLabel);
                // Rows appear below the title in a fixed order: who gave the briefing, its date,
                // then the note.
                content.Children.Add(CreateBriefingDetailRow("Briefing By", "BreifingByName"));
                content.Children.Add(CreateBriefingDetailRow("Briefing Date", "CreatedOn"));
                content.Children.Add(CreateBriefingDetailRow("Note", "Notes"));

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Style = (Style)FindResource("ShadowContractFrameStyle"),
                    CornerRadius = new CornerRadius(3d),
                    Content = content
                };
                return card;
            });
        }

        private StackLayout CreateBriefingDetailRow(string caption, string valuePath)
        {
            var captionLabel = new Label
            {
                Style = (Style)FindResource("LabelSmallStyle"),
                Text = caption,
                TextColor = (Color)FindResource("DarkTintGrey"),
                FontFamily = "InterMedium"
            };

            var valueLabel = new Label
            {
                Style = (Style)FindResource("LabelValueStyle"),
                TextColor = (Color)FindResource("MarineBlack"),
                FontFamily = "InterMedium"
            };
            // FallbackValue covers a path that cannot be resolved and TargetNullValue covers a
            // null property, so in either case the row shows "-" instead of a blank line.
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath) { FallbackValue = "-", TargetNullValue = "-" });

            // The 10-unit top margin separates consecutive rows, because Spacing is zero both here
            // and in the card's outer stack.
            var row = new StackLayout
            {
                Spacing = 0d,
                Margin = new Thickness(0d, 10d, 0d, 0d)
            };
            row.Children.Add(captionLabel);
            row.Children.Add(valueLabel);
            return row;
        }

        private object FindResource(string key)
        {
            // Page resources take priority over application resources with the same key. If
            // neither holds the key, the application dictionary's indexer throws, and the callers'
            // casts throw if the value has another type.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
