/*
 * Row model for the travelsegment table: one item of a travel booking, linked to its
 * TravelResponse by TravelId. Type holds a TravelSegmentType as an int, and TypeDescription turns
 * that value into a display heading. TravelResponse's getters read Type and Details from these
 * rows to expose flight, hotel and transfer text.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("travelsegment")]
    public class TravelSegment
    {
        [JsonProperty("TravelSegmentId"), PrimaryKey]
        public string TravelSegmentId { get; set; }

        /// <summary>
        /// The foreign key that TravelResponse.TravelSegments uses to collect this segment.
        /// </summary>
        [JsonProperty("TravelId"), MaxLength(10), Column("travelid"), ForeignKey(typeof(TravelResponse))]
        public string TravelId { get; set; }

        [JsonProperty("Type"), Column("type")]
        public int Type { get; set; }

        /// <summary>
        /// This getter has no setter and no JsonIgnore, so Newtonsoft writes it when serializing a
        /// segment but has nothing to set when reading one.
        /// </summary>
        public string TypeDescription 
        {
            get { return GetTypeDescription(); }
        }

        /// <summary>
        /// Casts Type to TravelSegmentType and returns a fixed heading. Casting an int to an enum
        /// never throws, so an unlisted value such as 99 reaches the default case and returns null.
        /// </summary>
        private string GetTypeDescription()
        {
            var _type = (Models.Enums.TravelSegmentType)Type;
            switch (_type)
            {
                case Models.Enums.TravelSegmentType.Flight:
                    return "Flight Details";
                case Models.Enums.TravelSegmentType.Hotel:
                    return "Hotel/Instructions";
                case Models.Enums.TravelSegmentType.Transfers:
                    return "Transfers Information";
                default:
                    return null;
            }
        }

        [JsonProperty("From"), Column("from")]
        public string From { get; set; }

        [JsonProperty("To"), Column("to")]
        public string To { get; set; }

        [JsonProperty("DepartureDate"), Column("departureDate")]
        public DateTime? DepartureDate { get; set; }

        /// <summary>
        /// ArrivalDate is kept as text, while DepartureDate above is parsed into a nullable
        /// DateTime.
        /// </summary>
        [JsonProperty("ArrivalDate"), Column("arrivaldate")]
        public string ArrivalDate { get; set; }

        [JsonProperty("Details"), Column("details")]
        public string Details { get; set; }

        [JsonProperty("IsCancelled"), Column("iscancelled")]
        public bool IsCancelled { get; set; }
    }
}
