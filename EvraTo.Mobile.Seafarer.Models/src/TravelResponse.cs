/*
 * Row model for the travelresponse table, filled from the travel JSON. Its TravelSegments are
 * one-to-many children matched through TravelSegment.TravelId, and recursive insert, read and
 * delete cascade to them. FlightDetails, AdditionalDetails and Transfers are JsonIgnore getters
 * with no setter. Each pulls the Details text of one segment type from the loaded list on every
 * read, so the view needs no list walk of its own.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;


namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("travelresponse")]
    public class TravelResponse
    {
        /// <summary>
        /// The primary key is the TravelId from JSON, and each TravelSegment carries this value as
        /// its foreign key.
        /// </summary>
        [JsonProperty("TravelId"), PrimaryKey]
        public string TravelId { get; set; }

        /// <summary>
        /// SQLite does not enforce declared text lengths, so a string longer than the declared
        /// MaxLength is still stored whole.
        /// </summary>
        [JsonProperty("CrewId")]
        [MaxLength(10), Column("crewid")]
        public string CrewId { get; set; }

        [JsonProperty("SetId")]
        [MaxLength(10), Column("setid")]
        public string SetId { get; set; }

        [JsonProperty("LineupId")]
        [MaxLength(10), Column("lineupid")]
        public string LineupId { get; set; }

        [JsonProperty("TravelType")]
        [MaxLength(10), Column("traveltype")]
        public int TravelType { get; set; }

        [JsonProperty("BookingReference")]
        [MaxLength(10), Column("bookingreference")]
        public string BookingReference { get; set; }

        [JsonProperty("Status")]
        [MaxLength(10), Column("status")]
        public int Status { get; set; }

        [JsonProperty("From")]
        [MaxLength(10), Column("from")]
        public string From { get; set; }

        [JsonProperty("To")]
        [MaxLength(10), Column("to")]
        public string To { get; set; }

        [JsonProperty("DepartureDate"), Column("departuredate")]
        public DateTime? DepartureDate { get; set; }

        [JsonProperty("ArrivalDate"), Column("arrivaldate")]
        public DateTime? ArrivalDate { get; set; }

        [JsonProperty("TravelProvider"), Column("travelprovider")]
        public int TravelProvider { get; set; }

        [JsonProperty("TravelProviderName"), Column("travelprovidername")]
        public string TravelProviderName { get; set; }

        [JsonProperty("IsCancelled"), Column("iscancelled")]
        public bool IsCancelled { get; set; }

        [JsonProperty("TravelSegments"), OneToMany(CascadeOperations = CascadeOperation.All)]        
        public List<TravelSegment> TravelSegments { get; set; }

        /// <summary>
        /// Loaded segments are needed for these three getters to find anything. After a plain
        /// sqlite-net Get the list is null, so the ?. operator makes all three return null instead
        /// of throwing.
        /// </summary>
        [JsonIgnore]
        public string FlightDetails
        {
            get
            {
                // Takes the first Flight segment's Details. For example, with segments [Hotel "A",
                // Flight "B", Flight "C"], this returns "B", AdditionalDetails returns "A", and
                // Transfers returns null, since no segment matches and FirstOrDefault gives null.
                return TravelSegments?
                    .Where(seg => seg.Type == (int)Models.Enums.TravelSegmentType.Flight)
                    .Select(seg => seg.Details)
                    .FirstOrDefault();
            }
        }

        [JsonIgnore]
        public string AdditionalDetails
        {
            get
            {
                // Same rule for Hotel segments. Only the first match counts, so later Hotel
                // segments never show here.
                return TravelSegments?
                    .Where(seg => seg.Type == (int)Models.Enums.TravelSegmentType.Hotel)
                    .Select(seg => seg.Details)
                    .FirstOrDefault();
            }
        }

        [JsonIgnore]
        public string Transfers
        {
            get
            {
                // Same rule for Transfers segments, returning null when the list holds none.
                return TravelSegments?
                    .Where(seg => seg.Type == (int)Models.Enums.TravelSegmentType.Transfers)
                    .Select(seg => seg.Details)
                    .FirstOrDefault();
            }
        }

        [JsonProperty("RejectReason"), Column("rejectreason")]
        public string RejectReason { get; set; }

        /// <summary>
        /// ResponseStatus is a separate value from the booking Status above, and each has its own
        /// description text.
        /// </summary>
        [JsonProperty("ResponseStatus"), MaxLength(10), Column("responsestatus")]
        public int ResponseStatus { get; set; }

        [JsonProperty("BookingStatusDescription"), Column("bookingstatusdescription")]
        public string BookingStatusDescription { get; set; }

        [JsonProperty("ResponseStatusDescription"), Column("responsestatusdescription")]
        public string ResponseStatusDescription { get; set; }

        /// <summary>
        /// ReadDate is kept as text, like TravelReadDate.ReadDate.
        /// </summary>
        [JsonProperty("ReadDate"), Column("readdate")]
        public string ReadDate { get; set; }
    }
}
