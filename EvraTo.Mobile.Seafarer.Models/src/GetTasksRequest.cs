/*
 * Builds the filter body for a task query by user type, affected crew and vessel, plus lists of
 * status, outcome and additional-data values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class GetTasksRequest
    {
        /// <summary>
        /// NullValueHandling.Ignore drops any null property from the JSON, so an unset filter is
        /// omitted rather than sent as null.
        /// </summary>
        [JsonProperty("UserType", NullValueHandling = NullValueHandling.Ignore)]
        public string UserType { get; set; }

        [JsonProperty("AffectedCrewId", NullValueHandling = NullValueHandling.Ignore)]
        public string AffectedCrewId { get; set; }

        [JsonProperty("VesselId", NullValueHandling = NullValueHandling.Ignore)]
        public string VesselId { get; set; }

        /// <summary>
        /// The three list filters serialize under lower camel-case keys, unlike the three string
        /// filters above.
        /// </summary>
        [JsonProperty("statusFilter", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> statusFilter { get; set; }

        [JsonProperty("outcomeFilter", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> outcomeFilter { get; set; }

        [JsonProperty("additionalDataFilter", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> additionalDataFilter { get; set; }
    }
}
