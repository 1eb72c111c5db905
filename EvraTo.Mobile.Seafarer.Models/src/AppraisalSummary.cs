/*
 * Six integer counters, one per grade from Unacceptable to Outstanding; each is 0 unless it is
 * set.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class AppraisalSummary
    {
        public int Unacceptable { get; set; }
        public int Unsatisfactory { get; set; }
        public int Capable { get; set; }
        public int Proficient { get; set; }
        public int Excellent { get; set; }
        public int Outstanding { get; set; }
    }
}
