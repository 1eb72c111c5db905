/*
 * Describes one image attached to an expense detail. It holds the image's file key, version, cloud
 * upload state and audit fields.
 */
using System;
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class ExpenseImage
    {
        public int Id { get; set; }

        public int ExpenseDetailId { get; set; }

        public int ClientId { get; set; }

        public int? ImageSequence { get; set; }

        public long? FileSize { get; set; }

        public string FileKey { get; set; }

        public string DisplayFilename { get; set; }

        public string FileType { get; set; }

        public string Notes { get; set; }

        public string VersionId { get; set; } 

        public CloudUploadStatus? CloudStatus { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? UploadedOn { get; set; }

        /// <summary>
        /// UpdatedOn is a plain DateTime, so if never set it holds DateTime.MinValue, while the
        /// nullable CreatedOn and UploadedOn hold null.
        /// </summary>
        public DateTime UpdatedOn { get; set; }

        public bool IsCancelled { get; set; }

        public string UpdatedBy { get; set; }

        public string CreatedBy { get; set; }
    }
}
