/*
 * Reply to an address update: a success flag, the number of records affected, and the primary
 * address details under Result.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    using Newtonsoft.Json;

    public class UpdateAddressResponse
    {
        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        [JsonProperty("RecordsAffected")]
        public int RecordsAffected { get; set; }

        [JsonProperty("Result")]
        public CrewPrimaryAddressDetailsResponse Result { get; set; }
    }
}
