namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A question of an appraisal from the older appraisal system, with its grade.
    /// </summary>
    public class AppraisalLegacyQuestion
    {
        public string Question { get; set; }

        public string Grade { get; set; }

        public string Comment { get; set; }
    }
}
