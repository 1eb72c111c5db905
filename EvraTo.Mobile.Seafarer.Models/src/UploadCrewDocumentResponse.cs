/*
 * Reply to a crew document upload: a success flag, an error message, BusinessException details,
 * and Content with no fixed type.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UploadCrewDocumentResponse
    {
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("BusinessException")]
        public BusinessException BusinessException { get; set; }

        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET gives a JSON object or array here as a JToken, not a model
        /// class.
        /// </summary>
        [JsonProperty("Content")]
        public object Content { get; set; }
    }
}
