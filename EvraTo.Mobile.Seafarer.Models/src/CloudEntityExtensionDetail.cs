/*
 * Describes the upload and download settings for a document extension, read from JSON through
 * Newtonsoft attributes. Each JsonProperty name repeats its property name, so the JSON keys are
 * spelled out here and renaming a property in code leaves them unchanged.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CloudEntityExtensionDetail
    {
        [JsonProperty("DetName")]
        public string DetName { get; set; }

        /// <summary>
        /// Nullable, so a missing key deserializes to null and callers can tell an absent limit
        /// from zero.
        /// </summary>
        [JsonProperty("CteMaxUploadSize")]
        public int? CteMaxUploadSize { get; set; }

        [JsonProperty("CteCaptureDownloadLog")]
        public bool? CteCaptureDownloadLog { get; set; }

        [JsonProperty("DetExtension")]
        public string DetExtension { get; set; }

        /// <summary>
        /// These nullable flags likewise stay null when the JSON omits them, instead of defaulting
        /// to false.
        /// </summary>
        [JsonProperty("CteAllowCompression")]
        public bool? CteAllowCompression { get; set; }

        [JsonProperty("CloudImplementationUpload")]
        public string CloudImplementationUpload { get; set; }

        [JsonProperty("CloudImplementationDownload")]
        public string CloudImplementationDownload { get; set; }

        [JsonProperty("TableName")]
        public string TableName { get; set; }

        [JsonProperty("IsPreSignUrlUpload")]
        public bool? IsPreSignUrlUpload { get; set; }

        [JsonProperty("EtxId")]
        public string EtxId { get; set; }

        [JsonProperty("EtxGenerateThumbnail")]
        public bool? EtxGenerateThumbnail { get; set; }

        [JsonProperty("DetGroupName")]
        public string DetGroupName { get; set; }
    }
}
