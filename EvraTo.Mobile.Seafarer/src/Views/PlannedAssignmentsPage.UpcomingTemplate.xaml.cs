/*
 * Builds in code the row template for a list of upcoming assignments, where each row is a ViewCell
 * wrapping a vertical stack of a divider, a detail stack and a second divider. Styles and a color
 * are read by key from Application.Current.Resources whenever a row is created, so those keys must
 * exist by then. The only data binding is VesselName, resolved against each row's BindingContext.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Services.Interfaces;
using Xamarin.Forms.PancakeView;

namespace EvraTo.Mobile.Seafarer.Views
{
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory runs once per created cell, so each row gets its own view instances; a
            // view can have only one parent, so they could not be shared.
            return new DataTemplate(() =>
            {
                BoxView divider = new BoxView
                {
                    Style = (Style)Application.Current.Resources["DividerBoxviewStyle"]
                };

                StackLayout assignmentDetailStack = new StackLayout() { Style = (Style)Application.Current.Resources["UpcomingAssignmentStackStyle"] };
                Label vesselIconStyledLabel = new Label() { Style = (Style)Application.Current.Resources["VesselIconLabelStyle"] };
                assignmentDetailStack.Children.Add(vesselIconStyledLabel);

                // FillAndExpand lets the name take the stack's spare space, leaving the
                // End-aligned glyph label at the edge.
                Label vesselNameLabel = new Label() { Style = (Style)Application.Current.Resources["labelHeaderDarkGreenSize16"], HorizontalOptions = LayoutOptions.FillAndExpand };
                // FallbackValue covers a path that cannot be resolved and TargetNullValue covers a
                // null VesselName, so both cases show "-".
                vesselNameLabel.SetBinding(Label.TextProperty, new Binding("VesselName") { FallbackValue = "-", TargetNullValue = "-" });
                assignmentDetailStack.Children.Add(vesselNameLabel);

                Label vesselIconLabel = new Label();
                vesselIconLabel.FontAttributes = FontAttributes.Bold;
                vesselIconLabel.FontSize = 25;
                vesselIconLabel.HorizontalOptions = LayoutOptions.End;
                // Values set directly on this label override any matching setters in this style,
                // whichever is assigned first.
                vesselIconLabel.Style = (Style)Application.Current.Resources["solidFontAwesomeStyle"];
                vesselIconLabel.Text = "\uf105";
                vesselIconLabel.TextColor = (Color)Application.Current.Resources["darkGreen"];

                assignmentDetailStack.Children.Add(vesselIconLabel);

                BoxView bottomDivider = new BoxView
                {
                    Style = (Style)Application.Current.Resources["DividerBoxviewStyle"]
                };

                var stackLayout = new StackLayout
                {
                    Children =
                    {
                        divider,
                        assignmentDetailStack,
                        bottomDivider
                    }
                };

                // The DataTemplate returns a ViewCell because list item templates must produce a
                // Cell, not a bare view.
                return new ViewCell
                {
                    View = stackLayout,
                };
            });
        }
    }
}
