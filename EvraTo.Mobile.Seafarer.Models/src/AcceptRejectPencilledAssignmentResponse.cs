/*
 * Deserialization target for a JSON reply that describes a crew assignment and the response
 * recorded against it: vessel, rank, sign-on and sign-off dates, response type, reject reason,
 * client, offer expiry and ports. Each JsonProperty key matches its property name exactly.
 */
using System;
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AcceptRejectPencilledAssignmentResponse
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("VesselName")]
        public string VesselName { get; set; }

        [JsonProperty("VesselType")]
        public string VesselType { get; set; }

        [JsonProperty("Rank")]
        public string Rank { get; set; }

        /// <summary>
        /// Non-nullable: a missing key leaves DateTime.MinValue, while a JSON null cannot be stored
        /// in this type and makes Newtonsoft.Json throw during the read.
        /// </summary>
        [JsonProperty("SignOnDate")]
        public DateTime SignOnDate { get; set; }

        [JsonProperty("SignOffDate")]
        public DateTime SignOffDate { get; set; }

        /// <summary>
        /// Numeric code whose text arrives separately in ResponseTypeDescription; nothing here
        /// checks that the two agree.
        /// </summary>
        [JsonProperty("ResponseType")]
        public int ResponseType { get; set; }

        [JsonProperty("ResponseTypeDescription")]
        public string ResponseTypeDescription { get; set; }

        [JsonProperty("ResponseDateUtc")]
        public DateTime ResponseDateUtc { get; set; }

        [JsonProperty("RejectReasonId")]
        public string RejectReasonId { get; set; }

        [JsonProperty("RejectReason")]
        public string RejectReason { get; set; }

        [JsonProperty("RejectReasonNote")]
        public string RejectReasonNote { get; set; }

        [JsonProperty("ClientName")]
        public string ClientName { get; set; }

        /// <summary>
        /// Kept as a string, so no date parsing happens on read and the value keeps whatever format
        /// the server sends.
        /// </summary>
        [JsonProperty("OfferExpiry")]
        public string OfferExpiry { get; set; }

        [JsonProperty("EmbarkationPortLocationId")]
        public string EmbarkationPortLocationId { get; set; }

        [JsonProperty("EmbarkationPortLocation")]
        public string EmbarkationPortLocation { get; set; }

        [JsonProperty("DisembarkationPortLocationId")]
        public string DisembarkationPortLocationId { get; set; }

        [JsonProperty("DisembarkationPortLocation")]
        public string DisembarkationPortLocation { get; set; }

        [JsonProperty("CrewAssignmentId")]
        public string CrewAssignmentId { get; set; }
    }
}
