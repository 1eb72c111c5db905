/*
 * Builds in code the cell for one crew member on the crew team detail page. The cell is a vertical
 * stack of three parts: a row with a contact caption, the bound display name and a manager badge;
 * an attribute description; and a row with the email and an assigned-status badge. Labels bind to
 * the item's binding context, and tapping the cell sends the member's email to a command on the
 * nearest enclosing ContentPage. Styles and converters are looked up in the page's resources
 * first, then in the application's. Each element is registered by name in a name scope attached to
 * the root stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class CrewTeamDetailPage : BaseViewMasterDetail
    {
        private sealed class CrewMemberDetailTemplate
        {
            /// <summary>
            /// May be null; FindResource then goes straight to the application resources.
            /// </summary>
            private readonly CrewTeamDetailPage _page;

            internal CrewMemberDetailTemplate(CrewTeamDetailPage page)
            {
                _page = page;
            }

            /// <summary>
            /// Creates a new element tree on every call, so no controls are shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var memberDetail = new StackLayout
                {
                    Padding = new Thickness(0, 5, 18, 10),
                    HeightRequest = 80,
                    Spacing = 0
                };

                var displayNameAndManager = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var contactLabel = new Label
                {
                    Margin = new Thickness(20, 5, 2, 5),
                    Style = FindResource<Style>("SectionLabelStyle")
                };
                // A dynamic resource, so the caption follows the "ContactWithColon" entry if that
                // entry is replaced later.
                contactLabel.SetDynamicResource(Label.TextProperty, "ContactWithColon");
                displayNameAndManager.Children.Add(contactLabel);

                var userDisplayName = new Label
                {
                    Margin = new Thickness(2, 5),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = FindResource<Style>("InnerSectionLabelStyle")
                };
                // FallbackValue covers a path that cannot be resolved, and TargetNullValue covers
                // a null name; both show "-".
                userDisplayName.SetBinding(Label.TextProperty, new Binding("UserDisplayName") { FallbackValue = "-", TargetNullValue = "-" });
                displayNameAndManager.Children.Add(userDisplayName);

                var manager = new Label
                {
                    Style = FindResource<Style>("BadgelabelStyle")
                };
                // The badge text is the converted IsManager value. If the converter resource is
                // missing, the binding has no converter.
                manager.SetBinding(Label.TextProperty, new Binding("IsManager", converter: FindResource<IValueConverter>("BooleanToStringConverterKey")));
                displayNameAndManager.Children.Add(manager);

                memberDetail.Children.Add(displayNameAndManager);

                var attributeDescription = new Label
                {
                    Margin = new Thickness(20, 5, 0, 0)
                };
                // Visibility is driven by the raw AttributeDescription through the converter, so
                // the "-" fallback below applies only when the label is shown.
                attributeDescription.SetBinding(VisualElement.IsVisibleProperty, new Binding("AttributeDescription", converter: FindResource<IValueConverter>("StringToBoolConverterKey")));
                attributeDescription.Style = FindResource<Style>("AttributeDescriptionLabelStyle");
                attributeDescription.SetBinding(Label.TextProperty, new Binding("AttributeDescription") { FallbackValue = "-", TargetNullValue = "-" });
                attributeDescription.VerticalOptions = LayoutOptions.FillAndExpand;
                memberDetail.Children.Add(attributeDescription);

                var emailAndStatus = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                var userEmail = new Label
                {
                    Margin = new Thickness(20, 10, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                userEmail.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
                userEmail.Style = FindResource<Style>("PhoneNumberLabelStyle");
                userEmail.SetBinding(Label.TextProperty, new Binding("UserEmail") { FallbackValue = "-", TargetNullValue = "-" });
                emailAndStatus.Children.Add(userEmail);

                var assignedStatus = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    Style = FindResource<Style>("BadgelabelStyle")
                };
                assignedStatus.SetBinding(Label.TextProperty, new Binding("AssignedStatusDescription") { FallbackValue = "-", TargetNullValue = "-" });
                emailAndStatus.Children.Add(assignedStatus);

                memberDetail.Children.Add(emailAndStatus);

                var tapGesture = new TapGestureRecognizer();
                // FindAncestor walks up the visual parents to the first ContentPage. The command
                // therefore resolves only once the cell is inside a page, and it comes from that
                // page's BindingContext rather than from the member item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.LaunchEmailComposerCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The parameter comes from the member item, so each cell passes its own email.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("UserEmail"));
                memberDetail.GestureRecognizers.Add(tapGesture);

                // A fresh scope per cell lets every cell reuse the same names without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(memberDetail, nameScope);
                Register(nameScope, "StacklayoutPlanningCellMemberDetail", memberDetail);
                Register(nameScope, "UserDisplayNameAndManager", displayNameAndManager);
                Register(nameScope, "UserDisplayName", userDisplayName);
                Register(nameScope, "Manager", manager);
                Register(nameScope, "AttributeDescription", attributeDescription);
                Register(nameScope, "UserEmailAndAssignedStatusDescription", emailAndStatus);
                Register(nameScope, "labelUserEmail", userEmail);
                Register(nameScope, "AssignedStatusDescription", assignedStatus);

                return memberDetail;
            }

            /// <summary>
            /// Registers the element under the name and uses the name as StyleId only when no
            /// StyleId is already set.
            /// </summary>
            private static void Register(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            /// <summary>
            /// A key found in the page resources ends the search even if the value is not a T. In
            /// that case `as` yields null and the application resources are not checked.
            /// </summary>
            private T FindResource<T>(string key) where T : class
            {
                if (_page?.Resources != null && _page.Resources.TryGetValue(key, out var value))
                    return value as T;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value as T;
                return null;
            }
        }
    }
}
