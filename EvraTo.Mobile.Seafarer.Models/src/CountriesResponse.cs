using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A country from the reference list: Id is its two-letter code, TelexPrefix its dialling code.
    /// </summary>
    [Table("countries")]
    public class CountriesResponse
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Description { get; set; }

        public string ISOA3 { get; set; }

        public string TelexPrefix { get; set; }

        /// <summary>
        /// Set by the screens for pickers, for example "GB (+44)".
        /// </summary>
        public string CountryDisplayText { get; set; }
    }
}
