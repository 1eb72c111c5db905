/*
 * Uses the same fields as MobilisationCellMember to describe a planning cell team member. It holds
 * the team, pool and user ids, the name and email, a manager flag and an attribute, plus contact
 * assignment with a numeric status and its description.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class PlanningCellMember
    {
        public string PoolTeamId { get; set; }
        public string PoolId { get; set; }
        public string UserId { get; set; }
        public string UserDisplayName { get; set; }
        public string UserEmail { get; set; }
        public bool IsManager { get; set; }
        public string AttributeName { get; set; }
        public string AttributeDescription { get; set; }
        public bool IsAssignedContact { get; set; }
        public int AssignedStatus { get; set; }
        public string AssignedStatusDescription { get; set; }
    }
}
