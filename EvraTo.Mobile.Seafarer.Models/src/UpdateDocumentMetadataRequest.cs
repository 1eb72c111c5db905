/*
 * Request body that sets the cloud upload state, failure reason, matched id and updater for the
 * documents named in two id lists.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    using Enums;

    public class UpdateDocumentMetadataRequest
    {
        public List<string> EttIds { get; set; }

        public List<string> ThbIds { get; set; }

        /// <summary>
        /// If this is left unset it goes out as 0, which is CrewDocCloudUploadStatus.Failed.
        /// </summary>
        public CrewDocCloudUploadStatus CloudUploadStatus { get; set; }

        public string FailureReason { get; set; }

        public string FKMatchedId { get; set; }

        public string UpdatedBy { get; set; }
    }
}
