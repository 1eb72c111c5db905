/*
 * Builds, in code, the list cell for one planned assignment: a ViewCell with its own name scope,
 * holding a styled PancakeView frame that wraps a VAssignmentDetailView. Most detail-view
 * properties are bound to the current item's properties, and text fields show "-" when a value is
 * null or cannot be resolved. The two tap commands are bound through the element named
 * PlannedAssignments, so they run against that element's BindingContext rather than the item. The
 * helper methods look up styles, converters and named elements by walking parentValues, with
 * application resources as the last fallback for styles and converters.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlannedAssignmentsPage : BaseViewMasterDetail
    {
        private sealed partial class AssignmentCellTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var nameScope = new NameScope();
                // Attaching the scope to the cell makes the name registered below resolvable from
                // within this cell.
                NameScope.SetNameScope(cell, nameScope);

                var frame = new PancakeView
                {
                    AutomationId = "RoundedCornerFrameView",
                    Style = (Style)FindResource("AssignmentFrameStyle")
                };

                var nextAssignmentView = new VAssignmentDetailView
                {
                    StyleId = "NextAssignmentView",
                    Margin = new Thickness(0, 0, 0, 5),
                    Padding = new Thickness(10, 0)
                };
                nameScope.RegisterName("NextAssignmentView", nextAssignmentView);

                // One converter instance is reused for both IsVisible and
                // ShowMobilizationGuidance.
                var nullValueBoolConverter = (IValueConverter)FindResource("nullValueBoolConverter");
                // The element found here is the binding source for both command bindings.
                var plannedAssignments = FindByName("PlannedAssignments");

                // FallbackValue covers a failed binding and TargetNullValue covers a null
                // StartDate, so the days field shows "-" in either case.
                nextAssignmentView.SetBinding(VAssignmentDetailView.DaysProperty,
                    new Binding("StartDate", converter: (IValueConverter)FindResource("fromCurrentDayDifferenceConverter"))
                    {
                        FallbackValue = "-",
                        TargetNullValue = "-"
                    });
                nextAssignmentView.SetBinding(VAssignmentDetailView.DocumentCountProperty, new Binding("AttachmentCount"));
                // The "." path binds to the item itself, so the converter bases visibility on the
                // item as a whole.
                nextAssignmentView.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: nullValueBoolConverter));
                nextAssignmentView.SetBinding(VAssignmentDetailView.LocDaysProperty,
                    new Binding("Loc", stringFormat: "{0} days")
                    {
                        FallbackValue = "-",
                        TargetNullValue = "-"
                    });
                // The path starts at the list element's BindingContext, so the tap reaches the
                // page-level command, with SetId as its parameter.
                nextAssignmentView.SetBinding(VAssignmentDetailView.OnDocumentTappedProperty,
                    new Binding("BindingContext.NavigateToDocumentAndCertCommand", source: plannedAssignments));
                nextAssignmentView.SetBinding(VAssignmentDetailView.OnDocumentTappedParameterProperty, new Binding("SetId"));
                nextAssignmentView.SetBinding(VAssignmentDetailView.RankProperty,
                    new Binding("RankDescription")
                    {
                        FallbackValue = "-",
                        TargetNullValue = "-"
                    });
                nextAssignmentView.SetBinding(VAssignmentDetailView.ShowDocumentProperty, new Binding("ShowAttachmentCount"));
                // Set as a fixed value, so every cell shows the next icon whatever the item holds.
                nextAssignmentView.SetValue(VAssignmentDetailView.ShowNextIconProperty, true);
                nextAssignmentView.SetBinding(VAssignmentDetailView.ShowMobilizationGuidanceProperty,
                    new Binding("MobilisationGuidance", converter: nullValueBoolConverter));
                nextAssignmentView.SetBinding(VAssignmentDetailView.OnMobilizationGuidanceTappedProperty,
                    new Binding("BindingContext.MobilizationTapCommand", source: plannedAssignments));
                nextAssignmentView.SetBinding(VAssignmentDetailView.OnMobilisationGuidanceTappedParameterProperty, new Binding("MobilisationGuidance"));
                // The format gives a two-digit day, an abbreviated month name and a four-digit
                // year.
                nextAssignmentView.SetBinding(VAssignmentDetailView.StartDateProperty,
                    new Binding("StartDate", stringFormat: "{0:dd MMM yyyy}")
                    {
                        FallbackValue = "-",
                        TargetNullValue = "-"
                    });
                // The title is resolved once, when the cell is created, and is not bound to the
                // item.
                nextAssignmentView.TitleForDays = (string)new SeafarerResourcesExtension { Key = "StartIn" }.ProvideValue(null);
                nextAssignmentView.SetBinding(VAssignmentDetailView.VesselNameProperty,
                    new Binding("VesselName")
                    {
                        FallbackValue = "-",
                        TargetNullValue = "-"
                    });

                frame.Content = nextAssignmentView;
                cell.View = frame;
                return cell;
            }

            private object FindResource(string key)
            {
                // Entries are checked in the order parentValues yields them, and the first
                // dictionary that holds the key wins. Entries that are not VisualElements are
                // skipped.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // If nothing matches, null is returned, and the casts in LoadDataTemplate pass
                // that null on.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }

            private object FindByName(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        var scope = NameScope.GetNameScope(bindable);
                        // Parents without a name scope give null through ?. and the search moves
                        // on.
                        var found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }

                // Null when no scope along parentValues knows the name.
                return null;
            }
        }
    }
}
