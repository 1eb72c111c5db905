namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A reason for declining a pencilled assignment.
    /// </summary>
    public class RejectReason
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
