/*
 * Reply to a crew update: a success flag, the number of records affected, and the crew member
 * details under Result.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class UpdateCrewResponse
    {
        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        [JsonProperty("RecordsAffected")]
        public int RecordsAffected { get; set; }

        [JsonProperty("Result")]
        public CrewMemberDetails Result { get; set; }
    }
}
