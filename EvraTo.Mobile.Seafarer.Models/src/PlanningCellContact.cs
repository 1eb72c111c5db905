namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A person of the planning cell.
    /// </summary>
    public class PlanningCellContact
    {
        public string Name { get; set; }
    }
}
