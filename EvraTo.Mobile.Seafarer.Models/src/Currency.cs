/*
 * Currency row keyed by its code, stored in SQLite and read from JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("currency")]
    public class Currency
    {
        [Column("Code")]
        [PrimaryKey]
        [JsonProperty("Code")]
        public string Code { get; set; }
        [Column("Description")]
        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Built on every read: code USD with description US Dollar gives "USD - US Dollar", and a
        /// null description gives "USD - ".
        /// </summary>
        public string CurrencyText => $"{Code} - {Description}";
    }
}
