/*
 * Identifies a crew document to archive by document, crew and country id, with an optional expiry
 * date.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CrewDocArchiveRequest
    {
        public string DocId { get; set; }
        public string CrewId { get; set; }
        public string CountryId { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }
}
