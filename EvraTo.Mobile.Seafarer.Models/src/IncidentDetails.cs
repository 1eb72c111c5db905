/*
 * Models an incident report that is both the JSON body for submission and a local SQLite row.
 * IncidentDetails owns one Place through a one-to-one link kept by SQLiteNetExtensions, with
 * Place.IncidentId as the foreign key, while VRule and Attachment rows each carry an IncidentId of
 * their own. RuleIds and Attachment are marked Ignore, so they are not columns of the incident
 * row.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class IncidentDetails
    {
        [Column("DateOfOccurrence")]
        [JsonProperty("DateOfOccurrence")]
        public string DateOfOccurrence { get; set; }

        [Column("IncidentTypeId")]
        [JsonProperty("IncidentTypeId")]
        public string IncidentTypeId { get; set; }

        /// <summary>
        /// IncidentId is a local auto-increment key and is JsonIgnore'd, so it never appears in the
        /// submitted JSON.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("IncidentId")]
        [JsonIgnore]
        public int IncidentId { get; set; }

        [Column("Observations")]
        [JsonProperty("Observations")]
        public string Observations { get; set; }

        [Column("ActionsTaken")]
        [JsonProperty("ActionsTaken")]
        public string ActionsTaken { get; set; }

        [Column("Status")]
        [JsonProperty("Status")]
        public string Status { get; set; }

        /// <summary>
        /// CascadeOperation.All makes the extension methods insert, read and delete the Place
        /// together with its incident when called with cascading.
        /// </summary>
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        [JsonProperty("Place")]
        public Place Place { get; set; }

        /// <summary>
        /// The column is named IsAnonymous while the JSON key is IsAnonymousSubmission, so the same
        /// value goes by two names.
        /// </summary>
        [Column("IsAnonymous")]
        [JsonProperty("IsAnonymousSubmission")]
        public bool IsAnonymousSubmission { get; set; }

        [JsonProperty("RuleIds")]
        [Ignore]
        public List<string> RuleIds { get; set; }

        [Column("Description")]
        [JsonProperty("Description")]
        public string Description { get; set; }

        [Column("Help")]
        [JsonProperty("Help")]
        public string Help { get; set; }

        [Column("ReportTypeId")]
        [JsonProperty("ReportTypeId")]
        public string ReportTypeId { get; set; }

        [Column("ClassificationId")]
        [JsonProperty("ClassificationId")]
        public string ClassificationId { get; set; }

        /// <summary>
        /// SeverityId has no attributes, so it is stored and serialized under its property name.
        /// </summary>
        public string SeverityId { get; set; }

        [Column("IsWorkStopped")]
        [JsonProperty("IsWorkStopped")]
        public bool? IsWorkStopped { get; set; }

        /// <summary>
        /// Attachment is not JsonIgnore'd, so it is serialized with the incident even though it is
        /// not stored in the incident row.
        /// </summary>
        [Ignore]
        public Attachment Attachment { get; set; }

        [Column("ApplicationId")]
        [JsonProperty("ApplicationId")]
        public string ApplicationId { get; set; }

        [Column("PotentialConsequencesId")]
        [JsonProperty("PotentialConsequencesId")]
        public string PotentialConsequencesId { get; set; }

        [Column("OperationId")]
        [JsonProperty("OperationId")]
        public string OperationId { get; set; }

        [Column("ActionId")]
        [JsonProperty("ActionId")]
        public string ActionId { get; set; }
    }

    public class Place
    {
        [Column("LocationType")]
        [JsonProperty("LocationType")]
        public string LocationType { get; set; }

        /// <summary>
        /// Links this Place to its incident for the OneToOne relation and is kept out of JSON.
        /// </summary>
        [ForeignKey(typeof(IncidentDetails))]
        [Column("IncidentId")]
        [JsonIgnore]
        public int IncidentId { get; set; }

        [Column("VesselId")]
        [JsonProperty("VesselId")]
        public string VesselId { get; set; }

        /// <summary>
        /// PlaceId is not JsonIgnore'd, so unlike IncidentId it is written to JSON.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("PlaceId")]
        public int PlaceId { get; set; }

        [Column("Site")]
        [JsonProperty("Site")]
        public string Site { get; set; }
    }

    public class VRule
    {
        [AutoIncrement, PrimaryKey]
        [Column("Id")]
        public int Id { get; set; }

        [Column("IncidentId")]
        public int IncidentId { get; set; }

        /// <summary>
        /// The column is named RuleIds, though each row holds a single RuleId.
        /// </summary>
        [Column("RuleIds")]
        public string RuleId { get; set; }
    }

    /// <summary>
    /// Keeps the file itself as Base64 text with its name and document type and category, tied to
    /// an incident by IncidentId without a ForeignKey attribute.
    /// </summary>
    public class Attachment
    {
        [AutoIncrement, PrimaryKey]
        [Column("Id")]
        public int Id { get; set; }

        [Column("IncidentId")]
        public int IncidentId { get; set; }

        [Column("FileName")]
        public string FileName { get; set; }

        [Column("Base64FileContent")]
        public string Base64FileContent { get; set; }

        [Column("DocumentTypeId")]
        public string DocumentTypeId { get; set; }

        [Column("DocumentType")]
        public string DocumentType { get; set; }

        [Column("DocumentCategory")]
        public string DocumentCategory { get; set; }
    }
}
