/*
 * Chooses the item template for an assignment list. An Assignment whose AssignmentOrder is 1 gets
 * AcceptedNextAssignmentTemplate, and any other order gets UpcomingAssignmentTemplate. Items that
 * are not Assignment objects, including null, get no template.
 */
using EvraTo.Mobile.Seafarer.Models;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.DataTemplate_Selector
{
    public class AcceptedAssignmentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AcceptedNextAssignmentTemplate { get; set; }

        public DataTemplate UpcomingAssignmentTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Assignment assignment)
            {
                if (assignment.AssignmentOrder == 1)
                    return AcceptedNextAssignmentTemplate;
                else
                    return UpcomingAssignmentTemplate;
            }
            return null;
        }
    }
}
