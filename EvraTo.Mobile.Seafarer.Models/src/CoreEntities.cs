/*
 * Groups, for one crew id, the mobilisation office, the mobilisation cell, the planning cell and
 * the list of planning cell contacts.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CoreEntities
    {
        public string CrewId { get; set; }
        public CrewMobilisationOffice CrewMobilisationOffice { get; set; }
        public MobilisationCell MobilisationCell { get; set; }
        public PlanningCell PlanningCell { get; set; }
        public List<PlanningCellContact> PlanningCellContacts { get; set; }
    }
}
