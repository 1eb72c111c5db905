/*
 * Maps the terms status JSON: whether the user has confirmed the current terms, and the current
 * terms' reference, version and content.
 */
using Newtonsoft.Json;


namespace EvraTo.Mobile.Seafarer.Models
{
    public class TermsConditionsResponse
    {
        [JsonProperty("hasConfirmedCurrentTermsConditions")]
        public bool hasConfirmedCurrentTermsConditions { get; set; }

        [JsonProperty("currentTermsConditionsReference")]
        public string currentTermsConditionsReference { get; set; }

        [JsonProperty("currentTermsConditionsVersion")]
        public string currentTermsConditionsVersion { get; set; }

        [JsonProperty("currentTermsConditionsContent")]
        public string currentTermsConditionsContent { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft stores whatever token arrives: null, a boxed primitive
        /// such as a string or long, or a JToken for nested JSON. Check the runtime type before
        /// using it.
        /// </summary>
        [JsonProperty("userTermsConditionsReference")]
        public object userTermsConditionsReference { get; set; }

        [JsonProperty("userTermsConditionsVersion")]
        public object userTermsConditionsVersion { get; set; }
    }
}
