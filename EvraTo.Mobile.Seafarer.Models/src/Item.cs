/*
 * Maps one row of the SQLite table named item, which is also read from JSON with matching keys.
 * ItemId is an auto-incremented primary key that SQLite assigns on insert, and PCN is marked as a
 * foreign key to CrewMemberOverview for SQLiteNetExtensions relationships.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;


namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("item")]
    public class Item
    {
        [PrimaryKey, AutoIncrement]
        public int ItemId { get; set; }

        [ForeignKey(typeof(CrewMemberOverview))]
        public string PCN { get; set; }

        /// <summary>
        /// Column names are lower-case, so raw SQL must use them rather than the property names.
        /// </summary>
        [JsonProperty("Type"), Column("type")]
        public int Type { get; set; }

        [JsonProperty("TypeDescription"), Column("typedescription")]
        public string TypeDescription { get; set; }

        [JsonProperty("Description"), Column("description")]
        public string Description { get; set; }

        [JsonProperty("TotalCount"), Column("totalcount")]
        public int TotalCount { get; set; }

        [JsonProperty("LastupdatedUtc"), Column("lastupdatedutc")]
        public DateTime? LastupdatedUtc { get; set; }
    }
}
