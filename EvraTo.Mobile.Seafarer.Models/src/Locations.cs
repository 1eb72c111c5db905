/*
 * Maps the Locations SQLite table, each row a location type code with its description, a vessel id
 * and a description.
 */
using SQLite;
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("Locations")]
    public class Locations
    {
        /// <summary>
        /// Id is a nullable auto-increment key kept out of JSON, so rows read from the service
        /// arrive with a null Id until inserted.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey, AutoIncrement, Column("Id")]
        public int? Id { get; set; }

        [Column("LocationType")]
        [JsonProperty("LocationType")]
        public int LocationType { get; set; }

        [Column("VesselId")]
        [JsonProperty("VesselId")]
        public string VesselId { get; set; }

        [Column("Description")]
        [JsonProperty("Description")]
        public string Description { get; set; }

        [Column("LocationTypeDescription")]
        [JsonProperty("LocationTypeDescription")]
        public string LocationTypeDescription { get; set; }
    }
}
