/*
 * Represents a selectable language and turns LanguageData records into LangDictionaryDataTable and
 * LangDictionaryTemplateTable rows or into a list of Language items; none of the methods use
 * instance state.
 */
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{

    public class Language
    {
        public string Id { get; set; }

        public string DisplayLanguageName { get; set; }

        public string LanguageVariation { get; set; }

        /// <returns>The language data table.</returns>
        /// <param name="languageData">Language data.</param>
        public LangDictionaryDataTable GetLangDictionaryDataTable(LanguageData languageData)
        {
            // Reads every value but Key from languageData.Data, so Data must not be null or this
            // throws NullReferenceException.
            return new LangDictionaryDataTable() { Id = languageData.Data.Id, LanguageId = languageData.Data.LanguageId, LanguageTemplateId = languageData.Data.LanguageTemplateId, IsDefault = languageData.Data.IsDefault, Value = languageData.Data.Value, Variation = languageData.Data.Variation, Key = languageData.Key };
        }

        /// <returns>The language template table.</returns>
        /// <param name="languageData">Language data.</param>
        public LangDictionaryTemplateTable GetLangDictionaryTemplateTable(LanguageData languageData)
        {
            // Only Id and Key are copied, so Application and ApplicationName stay null.
            var ltt = new LangDictionaryTemplateTable() { Id = languageData.Id, Key = languageData.Key };

            return ltt;
        }

        public List<Language> ToLanguageList(List<LanguageData> languageDataList)
        {
            var languageList = new List<Language>();

            // A null or empty input returns an empty list, never null.
            if (languageDataList != null && languageDataList.Count > 0)
            {
                foreach (var ld in languageDataList)
                {
                    // DisplayLanguageName falls back to Key when Data or its Value is null; for
                    // example, Key "en" with Data null gives "en". Id comes from PrimaryLanguage,
                    // not from Data.LanguageId.
                    var language = new Language()
                    {
                        DisplayLanguageName = ld.Data?.Value != null ? ld.Data?.Value : ld.Key,
                        LanguageVariation = ld.PrimaryVariation,
                        Id = ld.PrimaryLanguage
                    };

                    languageList.Add(language);
                }
            }

            return languageList;
        }
    }
}
