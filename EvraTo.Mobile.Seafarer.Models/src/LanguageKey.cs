/*
 * Maps the LanguageKey SQLite table: an integer Id key, not auto-incremented, with LangaugeId,
 * VariationId and Token strings declared with MaxLength 250.
 */
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("LanguageKey")]
    public class LanguageKey
    {
        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [MaxLength(250), Column("LangaugeId")]
        public string LangaugeId { get; set; }

        [MaxLength(250), Column("VariationId")]
        public string VariationId { get; set; }

        [MaxLength(250), Column("Token")]
        public string Token { get; set; }
    }
}
