/*
 * Lookup row for the TypeOfIncidents table. It pairs a string primary key Id with its Description,
 * under the same names in columns and JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("TypeOfIncidents")]
    public class TypeOfIncidents
    {
        [PrimaryKey]
        [Column("Id"), JsonProperty("Id")]
        public string Id { get; set; }
        [Column("Description"), JsonProperty("Description")]
        public string Description { get; set; }
    }
}
