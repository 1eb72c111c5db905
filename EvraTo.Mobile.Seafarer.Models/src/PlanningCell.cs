namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The planning cell looking after the crew member.
    /// </summary>
    public class PlanningCell
    {
        public string Name { get; set; }
    }
}
