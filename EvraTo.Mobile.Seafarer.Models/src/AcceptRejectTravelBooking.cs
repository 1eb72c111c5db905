/*
 * Request body for answering a travel booking; StringEnumConverter writes ResponseStatus as the
 * enum member's name rather than its number.
 */
using EvraTo.Mobile.Seafarer.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AcceptRejectTravelBooking
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public TravelResponseStatus ResponseStatus { get; set; }
        public string RejectReason { get; set; }
        public string CrewId { get; set; }
        public string TravelId { get; set; }
    }
}
