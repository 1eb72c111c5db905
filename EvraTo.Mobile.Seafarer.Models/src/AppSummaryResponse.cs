namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Name and version of the client application, sent back with the consent and terms
    /// confirmations.
    /// </summary>
    public class AppSummaryResponse
    {
        public string clientName { get; set; }

        public string clientVersion { get; set; }
    }
}
