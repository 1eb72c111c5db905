namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Status of a reported safety observation, for example "Original Report".
    /// </summary>
    public class SafetyIncidentStatus
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
