/*
 * Maps a JSON response holding a crew member's primary address: last name, nationality id, three
 * address lines, country, postcode, city, address id and state code id.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CrewPrimaryAddressDetailsResponse
    {
        /// <summary>
        /// Each JsonProperty name repeats the property name, so the expected JSON keys are fixed
        /// here and do not change if a property is renamed in code.
        /// </summary>
        [JsonProperty("CrewLastName")]
        public string CrewLastName { get; set; }

        [JsonProperty("CrewNationalityId")]
        public string CrewNationalityId { get; set; }

        [JsonProperty("AddressLine1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("AddressLine2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("AddressLine3")]
        public string AddressLine3 { get; set; }

        [JsonProperty("CountryId")]
        public string CountryId { get; set; }

        [JsonProperty("PostCode")]
        public string PostCode { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("AddressId")]
        public string AddressId { get; set; }

        [JsonProperty("StateCodeId")]
        public string StateCodeId { get; set; }
    }
}
