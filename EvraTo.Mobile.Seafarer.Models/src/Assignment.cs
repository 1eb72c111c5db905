using System;
using System.Collections.Generic;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// An assignment (service) of the crew member: the current, the next or a planned one. The
    /// current and next ones are kept locally, by crew id, for the home page when offline.
    /// </summary>
    [Table("assignment")]
    public class Assignment
    {
        [PrimaryKey]
        public string SetId { get; set; }

        public string CrewId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string VesselId { get; set; }

        public string VesselName { get; set; }

        public string VesselType { get; set; }

        public string VesselClient { get; set; }

        public string RankDescription { get; set; }

        public string EmbarkationPortName { get; set; }

        public string DisembarkationPortName { get; set; }

        public string AgentName { get; set; }

        public string AgentEmail { get; set; }

        public string CompanyTelephone { get; set; }

        public string LineUpComment { get; set; }

        public string AssignmentNotificationNotes { get; set; }

        public DateTime ResponseDate { get; set; }

        public int AssignmentOrder { get; set; }

        public int AttachmentCount { get; set; }

        public int ContractCount { get; set; }

        public string SVL_JobCode { get; set; }

        public string SVL_CostCentre { get; set; }

        public string LetterOfGuaranteeId { get; set; }

        public bool? ShowCBA { get; set; }

        [Ignore]
        public List<ContractFileDetail> ContractList { get; set; }

        [Ignore]
        public MobilisationGuidance MobilisationGuidance { get; set; }

        [Ignore]
        public CBAFileDetails CBA { get; set; }
    }
}
