/*
 * Builds the item templates for this page's two member lists: the planning list gets its cells
 * from CrewMemberDetailTemplate, and the mobilisation list gets cells built in code here. Each
 * mobilisation cell binds to one member item for its name, manager badge, attribute, email and
 * status. Tapping a cell sends the item's email to a command on the page's view model. Styles and
 * converters are looked up in the page's resources first, then in the application's.
 */
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Services;
using Prism.Navigation;
using Prism.Events;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.AppIcons;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.CommunityToolkit.Helpers;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class CrewTeamDetailPage
    {

        public CrewTeamDetailPage()
        {
            // Must run before the ItemTemplate assignments below, because it creates the list
            // controls declared in XAML; before this call those fields are null.
            InitializeComponent();
            // The helper receives this page, and its LoadDataTemplate method serves as the factory
            // that builds each planning cell.
            PlanningCellMembersList.ItemTemplate = new DataTemplate(new CrewMemberDetailTemplate(this).LoadDataTemplate);
            MobilisationCellMembersList.ItemTemplate = CreateMobilisationCellMemberDetailTemplate();

            Analytics.TrackEvent("OpenCrewTeamDetailPage");

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, this sets an empty back button title for navigation that starts from
                // this page.
                NavigationPage.SetBackButtonTitle(this, "");
            }
        }

        private DataTemplate CreateMobilisationCellMemberDetailTemplate()
        {
            // The method is passed as a factory, so it runs once for each cell the list creates
            // rather than once in total, and every cell gets its own view tree.
            return new DataTemplate(CreateMobilisationCellMemberDetail);
        }

        private View CreateMobilisationCellMemberDetail()
        {
            // The fixed height of 80 has to fit all three rows added below: name and badge,
            // attribute description, then email and status.
            var stacklayoutMobilisationCellMemberDetail = new StackLayout
            {
                StyleId = "StacklayoutMobilisationCellMemberDetail",
                Padding = new Thickness(0, 5, 18, 10),
                HeightRequest = 80,
                Spacing = 0
            };

            var emailTapGesture = new TapGestureRecognizer();
            // Inside a cell the BindingContext is the member item, so the command is reached by
            // walking up to the nearest ContentPage and binding through its BindingContext. The
            // parameter is the same item's UserEmail. Because the recognizer sits on the outer
            // layout, a tap anywhere in the cell triggers it.
            emailTapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.LaunchEmailComposerCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            emailTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("UserEmail"));
            stacklayoutMobilisationCellMemberDetail.GestureRecognizers.Add(emailTapGesture);

            var stacklayoutUserDisplayNameAndManager = new StackLayout
            {
                StyleId = "StacklayoutUserDisplayNameAndManager",
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var labelContact = new Label
            {
                Margin = new Thickness(20, 5, 2, 5),
                Style = (Style)GetStaticResource("SectionLabelStyle")
            };
            // A dynamic resource keeps this text in step if the resource under that key is
            // replaced at runtime.
            labelContact.SetDynamicResource(Label.TextProperty, "ContactWithColon");
            stacklayoutUserDisplayNameAndManager.Children.Add(labelContact);

            var labelUserDisplayName = new Label
            {
                StyleId = "labelUserDisplayName",
                Margin = new Thickness(2, 5),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)GetStaticResource("InnerSectionLabelStyle")
            };
            // FallbackValue covers a path that cannot be resolved, and TargetNullValue covers a
            // null value. Either way the label shows "-".
            labelUserDisplayName.SetBinding(Label.TextProperty,
                new Binding("UserDisplayName") { FallbackValue = "-", TargetNullValue = "-" });
            stacklayoutUserDisplayNameAndManager.Children.Add(labelUserDisplayName);

            var labelManager = new Label
            {
                StyleId = "LabelManager",
                Style = (Style)GetStaticResource("BadgelabelStyle")
            };
            // The badge text comes from the converter registered under this key, so what appears
            // for true and false is decided there.
            labelManager.SetBinding(Label.TextProperty,
                new Binding("IsManager", converter: (IValueConverter)GetStaticResource("BooleanToStringConverterKey")));
            stacklayoutUserDisplayNameAndManager.Children.Add(labelManager);

            stacklayoutMobilisationCellMemberDetail.Children.Add(stacklayoutUserDisplayNameAndManager);

            var labelAttributeDescription = new Label
            {
                StyleId = "labelAttributeDescription",
                Margin = new Thickness(20, 5, 0, 0),
                Style = (Style)GetStaticResource("AttributeDescriptionLabelStyle"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Visibility and text both bind to AttributeDescription. Whether the label shows
            // depends only on the converter's result, so the "-" fallback text appears only when
            // that converter returns true.
            labelAttributeDescription.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AttributeDescription", converter: (IValueConverter)GetStaticResource("StringToBoolConverterKey")));
            labelAttributeDescription.SetBinding(Label.TextProperty,
                new Binding("AttributeDescription") { FallbackValue = "-", TargetNullValue = "-" });
            stacklayoutMobilisationCellMemberDetail.Children.Add(labelAttributeDescription);

            var stacklayoutUserEmailAndAssignedStatusDescription = new StackLayout
            {
                StyleId = "StacklayoutUserEmailAndAssignedStatusDescription",
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var labelUserEmail = new Label
            {
                StyleId = "labelUserEmail",
                Margin = new Thickness(20, 10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)GetStaticResource("PhoneNumberLabelStyle")
            };
            labelUserEmail.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            labelUserEmail.SetBinding(Label.TextProperty,
                new Binding("UserEmail") { FallbackValue = "-", TargetNullValue = "-" });
            stacklayoutUserEmailAndAssignedStatusDescription.Children.Add(labelUserEmail);

            var labelAssignedStatusDescription = new Label
            {
                StyleId = "LabelAssignedStatusDescription",
                Margin = new Thickness(0, 10, 0, 0),
                Style = (Style)GetStaticResource("BadgelabelStyle")
            };
            labelAssignedStatusDescription.SetBinding(Label.TextProperty,
                new Binding("AssignedStatusDescription") { FallbackValue = "-", TargetNullValue = "-" });
            stacklayoutUserEmailAndAssignedStatusDescription.Children.Add(labelAssignedStatusDescription);

            stacklayoutMobilisationCellMemberDetail.Children.Add(stacklayoutUserEmailAndAssignedStatusDescription);

            return stacklayoutMobilisationCellMemberDetail;
        }

        private object GetStaticResource(string key)
        {
            // The page's own dictionary wins. For example, a key defined only at application level
            // fails TryGetValue here and is then read from Application.Current.Resources. That
            // indexer throws if the key is missing there too, and callers cast the result
            // directly, so a value of the wrong type fails at the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }

}
