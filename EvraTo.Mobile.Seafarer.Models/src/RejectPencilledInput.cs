/*
 * Request body with lowercase JSON keys: the same "note" key as AcceptPencilledInput, plus
 * "rejectReason".
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class RejectPencilledInput
    {
        [JsonProperty("note")]
        public string note { get; set; }

        [JsonProperty("rejectReason")]
        public string rejectReason { get; set; }
    }
}
