/*
 * Carries the outcome of a cloud document upload: a success flag, an identifier, thumbnail status
 * and id, a pre-signed URL, logs and an error message.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class CloudDocumentUploadResponse
    {
        public bool OperationSuccess { get; set; }
        public string ThumbnailStatus { get; set; }
        public string ThumbnailException { get; set; }
        public string Identifier { get; set; }
        public string Logs { get; set; }
        public string PreSignedUrl { get; set; }
        public string ThumbnailId { get; set; }
        public string ErrorMessage { get; set; }
    }
}
