/*
 * Describes one crew document with its issue and expiry dates, status texts, scan file and linked
 * task; it is not a SQLite table.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A document of the crew member (passport, certificate...).
    /// </summary>
    public class MyDocuments
    {
        public string DocID { get; set; }

        public string CrewDocumentId { get; set; }

        public string DocumentName { get; set; }

        public string CountryIssue { get; set; }

        /// <summary>
        /// Both dates are nullable, so a document without an issue or expiry date keeps null.
        /// </summary>
        public DateTime? IssueDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public string ExpiringStatus { get; set; }

        public string ValidationStatus { get; set; }

        public string Filename { get; set; }

        public string FileExtension { get; set; }

        public bool IsMissingScan { get; set; }

        public string TaskId { get; set; }
    }
}
