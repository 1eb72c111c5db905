using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One translated Value for a template Key, in the language and variation given; Id is the
    /// primary key.
    /// </summary>
    [Table("LangDictionaryTemplate")]
    public class LangDictionaryDataTable
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [PrimaryKey]
        [Column("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the language identifier.
        /// </summary>
        /// <value>The language identifier.</value>
        [Column("LanguageId")]
        public string LanguageId { get; set; }

        /// <summary>
        /// Gets or sets the language template identifier.
        /// </summary>
        /// <value>The language template identifier.</value>
        [Column("LanguageTemplateId")]
        public string LanguageTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the variation.
        /// </summary>
        /// <value>The variation.</value>
        [Column("Variation")]
        public string Variation { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [Column("Value")]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        /// <value><c>true</c> if this instance is default; otherwise, <c>false</c>.</value>
        [Column("IsDefault")]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        [Column("Key")]
        public string Key { get; set; }
    }

    /// <summary>
    /// Template entry for one Key, which is the primary key here, so a second row with the same Key
    /// clashes unless replaced; Id is a plain column. Language.GetLangDictionaryTemplateTable fills
    /// only Id and Key, leaving Application and ApplicationName null.
    /// </summary>
    [Table("LangDictionaryTemplate")]
    public class LangDictionaryTemplateTable
    {

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [MaxLength(250)]
        [Column("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        [MaxLength(250)]
        [PrimaryKey]
        [Column("Key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the application.
        /// </summary>
        /// <value>The application.</value>
        [MaxLength(250)]
        [Column("Application")]
        public string Application { get; set; }

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        [MaxLength(250)]
        [Column("ApplicationName")]
        public string ApplicationName { get; set; }
    }
}
