/*
 * Maps the consent status JSON: whether the current consent is confirmed, the current consent's
 * reference, version and content, and the user's own consent reference and version.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class DataConsentResponse
    {
        [JsonProperty("hasConfirmedCurrentConsent")]
        public bool hasConfirmedCurrentConsent { get; set; }
        [JsonProperty("currentConsentReference")]
        public string currentConsentReference { get; set; }
        [JsonProperty("currentConsentVersion")]
        public string currentConsentVersion { get; set; }
        [JsonProperty("currentConsentContent")]
        public string currentConsentContent { get; set; }
        /// <summary>
        /// Typed as object, so any JSON value is kept as Newtonsoft produces it, and callers must
        /// check its type before use.
        /// </summary>
        [JsonProperty("userConsentReference")]
        public object userConsentReference { get; set; }
        [JsonProperty("userConsentVersion")]
        public object userConsentVersion { get; set; }
    }
}
