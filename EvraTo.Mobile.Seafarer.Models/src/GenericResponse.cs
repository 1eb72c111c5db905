/*
 * Wraps a service reply as a string Content, an OperationSuccess flag, an ErrorMessage and a
 * BusinessException; the JSON keys match the property names exactly.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class GenericResponse
    {
        [JsonProperty("Content")]
        public string Content { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        [JsonProperty("BusinessException")]
        public BusinessException BusinessException { get; set; }
    }
}
