using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The document a task asks the crew member to upload.
    /// </summary>
    public class OutcomeDocumentData
    {
        [PrimaryKey]
        public string DocumentTypeId { get; set; }

        public string DocumentName { get; set; }

        [Ignore]
        public TaskAdditionalDataValue DocumentAdditionalInformation { get; set; }
    }
}
