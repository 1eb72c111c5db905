/*
 * Request body for uploading a crew document as Base64 text. It carries the document's type ids
 * and names, country, issue and expiry dates, place, issuer, number, comments and status.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UploadDocumentRequest
    {
        public string Base64FileContent { get; set; }

        public string CrewId { get; set; }

        public string FileName { get; set; }

        public string TaskId { get; set; }

        public string DocumentTypeId { get; set; }

        public string DocumentType { get; set; }

        public string DocumentCategory { get; set; }

        public string Description { get; set; }

        public string CountryId { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? IssueDate { get; set; }

        public string IssuePlace { get; set; }

        public string IssuedBy { get; set; }

        public string DocumentNumber { get; set; }

        public string Comments { get; set; }

        public string DocumentStatusId { get; set; }

        /// <summary>
        /// Plain bool, so it is false unless the caller sets it.
        /// </summary>
        public bool FromMobile { get; set; }
    }
}
