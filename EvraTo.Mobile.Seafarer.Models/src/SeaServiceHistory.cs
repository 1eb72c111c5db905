/*
 * One entry in a crew member's service history, filled from the JSON names given in the
 * JsonProperty attributes. Most members are plain auto-properties that raise no change event.
 * AttachmentCount is the one property that goes through SetProperty, so a bound view refreshes
 * when the count alone changes. The last five properties carry no JsonProperty attribute, so
 * Newtonsoft by default maps them under their C# names.
 */
using System;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// SQLITE + REST : Retrieves and stores crew service history.
    /// The list for this dynamically gets bigger as they add more service history objects.
    /// It can be viewed here http://localhost/CrewAPI/api/v2/docs/index.html#!/GetCrewServiceHistory/GetCrewServiceHistory_get_0
    /// </summary>
    public class SeaServiceHistory :BindableBase
    {
        /// <summary>
        /// Not a GUID but a string representation of a number.
        /// </summary>
        [JsonProperty(PropertyName = "ServiceDetailId")]
        public string ServiceDetailId { get; set; }
        [JsonProperty(PropertyName = "VesselName")]
        public string VesselName { get; set; }
        [JsonProperty(PropertyName = "VesselFlag")]
        public string VesselFlag { get; set; }
        [JsonProperty(PropertyName = "Rank")]
        public string Rank { get; set; }
        [JsonProperty(PropertyName = "VesselType")]
        public string VesselType { get; set; }
        /// <summary>
        /// The non-nullable ints here and below keep their default of 0 when the key is absent from
        /// the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "VesselDeadweightTonnage")]
        public int VesselDeadweightTonnage { get; set; }
        [JsonProperty(PropertyName = "Year")]
        public string Year { get; set; }
        /// <summary>
        /// StartDate and EndDate are nullable, so a missing or null date leaves them null instead
        /// of DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "StartDate")]
        public DateTime? StartDate { get; set; }
        [JsonProperty(PropertyName = "EndDate")]
        public DateTime? EndDate { get; set; }
        [JsonProperty(PropertyName = "ContractMonths")]
        public int ContractMonths { get; set; }
        [JsonProperty(PropertyName = "ManagementType")]
        public string ManagementType { get; set; }
        [JsonProperty(PropertyName = "DaysLeft")]
        public int DaysLeft { get; set; }
        [JsonProperty(PropertyName = "Active")]
        public bool Active { get; set; }
        /// <summary>
        /// Backed by the attachmentCount field declared at the bottom. Assigning a different value
        /// raises PropertyChanged for AttachmentCount.
        /// </summary>
        [JsonProperty(PropertyName = "AttachmentCount")]
        public int AttachmentCount
        {
            get => attachmentCount;
            set => SetProperty(ref attachmentCount, value);
        }

        /// <summary>
        /// These flags and the two text properties have no JSON names of their own. Changing them
        /// after binding does not refresh a view, because they raise no change event.
        /// </summary>
        public bool ShowAttachmentCount { get; set; }
        public bool IsFirstItem { get; set; }
        public bool IsLastItem { get; set; }

        public string Duration { get; set; }

        public string DurationSummary { get; set; }

        private int attachmentCount;
    }
}
