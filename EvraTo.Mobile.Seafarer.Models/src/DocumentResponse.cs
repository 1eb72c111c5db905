/*
 * Holds the ids returned for a document: EttID, the crew document id and a task id.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Document response.
    /// </summary>
    public class DocumentResponse
    {
        public string EttID { get; set; }
        public string CrewDocId { get; set; }
        public string TaskId { get; set; }
    }
}
