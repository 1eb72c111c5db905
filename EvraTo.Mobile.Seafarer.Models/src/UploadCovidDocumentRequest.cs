/*
 * Request body for uploading a COVID document as Base64 text, with its type, country, issue and
 * expiry dates, place and status. Vaccination details travel in a nested CovidVaccine, which is
 * null unless set.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UploadCovidDocumentRequest
    {
        public string CrewId { get; set; }

        public string TaskId { get; set; }

        public string FileName { get; set; }

        public string Base64FileContent { get; set; }

        public string DocumentTypeId { get; set; }
        public string DocumentType { get; set; }
        public string DocumentCategory { get; set; }
        public string CountryId { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public string IssuePlace { get; set; }

        public string DocumentStatusId { get; set; }

        public CovidVaccine CovidVaccine { get; set; }
    }

    /// <summary>
    /// Vaccination details: provider and type ids, the vaccination date and a batch number.
    /// </summary>
    public class CovidVaccine
    {
        public int ProviderId { get; set; }
        public int TypeId { get; set; }
        public DateTime? VaccineDate { get; set; }
        /// <summary>
        /// Non-nullable, so when unset it goes out as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime VaccineCompletedOn { get; set; }
        public string BatchNumber { get; set; }
    }
}
