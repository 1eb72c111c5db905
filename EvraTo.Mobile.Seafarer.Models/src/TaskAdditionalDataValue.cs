/*
 * Holds the payload of one task additional-data item: a link, text, a UTC date range, message
 * fields, and personal contact fields, plus a one-to-one link to MedicalContactDetails.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// This maps to its own SQLite table, separate from the one used by TaskAdditionalData.
    /// </summary>
    [SQLite.Table("taskAdditionalDataValue")]
    public class TaskAdditionalDataValue
    {
        /// <summary>
        /// A string key with no AutoIncrement, so a value must be supplied before the row is
        /// inserted.
        /// </summary>
        [SQLite.PrimaryKey]
        public string TaskAdditionalDataValueId { get; set; }
        [JsonProperty("Url"), SQLite.Column("url")]
        public string Url { get; set; }
        [JsonProperty("Text"), SQLite.Column("text")]
        public string Text { get; set; }
        /// <summary>
        /// StartDateUTC and EndDateUTC are non-nullable, so when the JSON omits them they keep
        /// default(DateTime), which is DateTime.MinValue, rather than null.
        /// </summary>
        [JsonProperty("StartDateUTC"), SQLite.Column("startDateUTC")]
        public DateTime StartDateUTC { get; set; }
        [JsonProperty("EndDateUTC"), SQLite.Column("endDateUTC")]
        public DateTime EndDateUTC { get; set; }

        [JsonProperty("Sender"), Column("sender")]
        public string Sender { get; set; }

        [JsonProperty("Subject"), Column("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// This and the contact fields below have no Column attribute, so sqlite-net names their
        /// columns after the properties themselves.
        /// </summary>
        [JsonProperty("Firstname")]
        public string Firstname { get; set; }

        [JsonProperty("Surname")]
        public string Surname { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        [JsonProperty("Number")]
        public string Number { get; set; }

        [JsonProperty("AlternateNumber")]
        public string AlternateNumber { get; set; }

        [JsonProperty("EmailAddress")]
        public string EmailAddress { get; set; }

        [ForeignKey(typeof(MedicalContactDetails))]
        public string MedicalContactDetailsId { get; set; }

        /// <summary>
        /// SQLiteNetExtensions relationship attributes exclude this property from the table's
        /// columns. The object is loaded through MedicalContactDetailsId only by the extension's
        /// child-aware reads.
        /// </summary>
        [JsonProperty("ContactDetails"), OneToOne]
        public MedicalContactDetails ContactDetails { get; set; }
    }
}
