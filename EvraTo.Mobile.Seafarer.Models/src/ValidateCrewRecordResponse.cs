/*
 * Reply to a crew record check: the JSON key ID fills CrewID, with success flag, message and
 * business exception.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class ValidateCrewRecordResponse
    {
        [JsonProperty("ID")]
        public string CrewID { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        [JsonProperty("BusinessException")]
        public BusinessException BusinessException { get; set; }
    }
}
