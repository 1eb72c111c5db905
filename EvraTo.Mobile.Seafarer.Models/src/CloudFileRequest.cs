/*
 * Gathers the fields sent with a request to store or sync a file in the cloud: entity and table
 * ids, the matched record, the file's name, description, size and content type, four free
 * reference fields, owner ids and audit users. CloudStatus uses the CrewDocCloudUploadStatus enum,
 * which is why the Enums namespace is imported.
 */
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CloudFileRequest
    {
        public string EttId { get; set; }
        public string EtxId { get; set; }
        public string EtxTableName { get; set; }
        public string MatchedId { get; set; }
        public int Sequence { get; set; }
        public string FileName { get; set; }
        public string FileDescription { get; set; }
        /// <summary>
        /// Declared as int, so the size cannot exceed int.MaxValue.
        /// </summary>
        public int DocumentFileSize { get; set; }
        public bool Cancelled { get; set; }
        public string Reference1 { get; set; }
        public string Reference2 { get; set; }
        public string Reference3 { get; set; }
        public string Reference4 { get; set; }
        public CrewDocCloudUploadStatus CloudStatus { get; set; }
        public string SiteId { get; set; }
        public string UpdatedBy { get; set; }
        public string CreatedBy { get; set; }
        public string CrewId { get; set; }
        public string VesselId { get; set; }
        public string CmpId { get; set; }
        public string CoyId { get; set; }
        public bool IsFileSync { get; set; }
        public string BudgetId { get; set; }
        public string FriendlyFileName { get; set; }
        public string DstIdSourceType { get; set; }
        public string ContentType { get; set; }
    }
}
