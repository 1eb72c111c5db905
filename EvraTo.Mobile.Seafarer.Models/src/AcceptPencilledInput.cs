/*
 * Request body holding one free-text value, written to JSON under the lowercase key "note".
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AcceptPencilledInput
    {
        [JsonProperty("note")]
        public string note { get; set; }
    }
}
