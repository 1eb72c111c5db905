/*
 * Sea-time figures for one crew member. ExperienceHistory pairs a vessel type group short code
 * with months on board. SeaServiceSummary carries the rank figures, the total vessel group sea
 * time and the list of ExperienceHistory rows. It also has three separately notifying
 * ExperienceHistory slots.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Plain JSON-mapped pair. Its auto-properties raise no change event.
    /// </summary>
    public class ExperienceHistory : BindableBase
    {
        [JsonProperty(PropertyName = "VesselTypeGroupShortCode")]
        public string VesselTypeGroupShortCode { get; set; }
        [JsonProperty(PropertyName = "MonthsOnBoard")]
        public int MonthsOnBoard { get; set; }
    }

    /// <summary>
    /// SQLITE + REST : Service Summary object that is used in the My Career Experience screen
    /// to show the seafarers time spent as part of vessel group type.
    /// It can be viewed here http://localhost/CrewAPI/api/v2/docs/index.html#!/GetCrewServiceExperience/GetCrewServiceExperience_get
    /// </summary>
    public class SeaServiceSummary : BindableBase
    {
        [JsonProperty(PropertyName = "CrewId")]
        public string CrewId { get; set; }
        [JsonProperty(PropertyName = "RankId")]
        public string RankId { get; set; }
        [JsonProperty(PropertyName = "RankShortCode")]
        public string RankShortCode { get; set; }
        [JsonProperty(PropertyName = "ExperienceAtCurrentRankInMonths")]
        public int ExperienceAtCurrentRankInMonths { get; set; }
        [JsonProperty(PropertyName = "TotalVgroupSeatimeInMonths")]
        public int TotalVgroupSeatimeInMonths { get; set; }
        /// <summary>
        /// The full list as sent in the JSON. It stays null if the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "ExperienceHistory")]
        public List<ExperienceHistory> ExperienceHistory { get; set; }

        /// <summary>
        /// VesselTypeOne, Two and Three are independent of ExperienceHistory. Nothing in this class
        /// copies list entries into them, so whatever assigns them decides which rows they hold.
        /// Each raises PropertyChanged on replacement.
        /// </summary>
        ExperienceHistory vesselTypeOne;
        public ExperienceHistory VesselTypeOne
        {
            get => vesselTypeOne;
            set => SetProperty(ref vesselTypeOne, value);
        }

        ExperienceHistory vesselTypeTwo;

        public ExperienceHistory VesselTypeTwo
        {
            get => vesselTypeTwo;
            set => SetProperty(ref vesselTypeTwo, value);
        }

        ExperienceHistory vesselTypeThree;

        public ExperienceHistory VesselTypeThree
        {
            get => vesselTypeThree;
            set => SetProperty(ref vesselTypeThree, value);
        }

    }
}
