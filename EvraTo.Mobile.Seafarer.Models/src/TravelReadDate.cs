/*
 * Records that one crew member read one travel entry, with ReadDate kept as text.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class TravelReadDate
    {
        public string TravelId { get; set; }
        public string ReadDate { get; set; }
        public string CrewId { get; set; }
    }
}
