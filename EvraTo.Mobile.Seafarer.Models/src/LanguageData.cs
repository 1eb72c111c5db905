/*
 * Holds a language template entry with its Key, application fields, and primary language and
 * variation, plus a nested Data holding one dictionary value; Language maps both levels into
 * SQLite rows.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class LanguageData
    {
        public Data Data { get; set; }

        public string Id { get; set; }

        public string Key { get; set; }

        public string Application { get; set; }

        public string ApplicationName { get; set; }

        public bool IsLanguageSelector { get; set; }

        public string PrimaryLanguage { get; set; }

        public string PrimaryVariation { get; set; }
    }

    /// <summary>
    /// Data's fields mirror LangDictionaryDataTable except Key, which comes from the outer
    /// LanguageData.
    /// </summary>
    public class Data
    {
        public string Id { get; set; }

        public string LanguageId { get; set; }

        public string LanguageTemplateId { get; set; }

        public string Variation { get; set; }

        public string Value { get; set; }

        public bool IsDefault { get; set; }
    }
}
