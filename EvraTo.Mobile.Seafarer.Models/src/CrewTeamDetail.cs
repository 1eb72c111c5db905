/*
 * Groups a crew member's core entities with lists of mobilisation cell members and planning cell
 * members; the lists stay null until assigned.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CrewTeamDetail
    {
        public CoreEntities CoreEntities { get; set; }
        public List<MobilisationCellMember> MobilisationCellMembers { get; set; }
        public List<PlanningCellMember> PlanningCellMembers { get; set; }
    }
}
