namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The file attached to a reported safety observation, downloaded by its Id.
    /// </summary>
    public class SafetyIncidentAttachment
    {
        public string Id { get; set; }

        public string Filename { get; set; }
    }
}
