/*
 * One policy row per crew member, with integer TOTAL, SIGNED and ISCOMPLETED values and a creation
 * time; AcceptedNextAssignment holds a list of these.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class Policy
    {
        public string SFA_ID { get; set; }
        public string SFK_AccessKey { get; set; }
        public string CRW_ID { get; set; }
        public string SET_ID { get; set; }
        public int TOTAL { get; set; }
        public int SIGNED { get; set; }
        public int ISCOMPLETED { get; set; }
        public DateTime SFA_CreatedOn { get; set; }
        public Policy()
        {

        }
    }
}
