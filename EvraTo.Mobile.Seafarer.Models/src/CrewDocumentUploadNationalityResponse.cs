namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Country preselected when the crew member uploads a document.
    /// </summary>
    public class CrewDocumentUploadNationalityResponse
    {
        public string Country { get; set; }
    }
}
