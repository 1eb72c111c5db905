/*
 * Pairs an in-memory file stream with its CloudFileRequest upload details.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class FileUploadModel
    {
        public System.IO.MemoryStream FileDetails { get; set; }

        public CloudFileRequest CloudDetailsData { get; set; }
    }
}
