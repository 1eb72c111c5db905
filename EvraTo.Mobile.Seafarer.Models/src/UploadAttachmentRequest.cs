/*
 * Request body that uploads one file as Base64 text, linked to a crew member, a document record
 * and a task, with document type and category names.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class UploadAttachmentRequest
    {
        public string Base64FileContent { get; set; }

        public string CrewId { get; set; }

        public string CrewDocumentRecordId { get; set; }

        public string FileName { get; set; }

        public string TaskId { get; set; }

        public string DocumentType { get; set; }

        public string DocumentCategory { get; set; }
    }
}
