/*
 * Pairs a language and its variation with the token string for that language.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class Token
    {
        public string Language { get; set; }
        public string LanguageVariation { get; set; }
        public string LanguageToken { get; set; }
    }
}
