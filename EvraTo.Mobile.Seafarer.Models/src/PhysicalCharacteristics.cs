using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Height, weight, hair and eye colour and blood group of the crew member, kept locally by crew
    /// id.
    /// </summary>
    [Table("physicalcharacteristics")]
    public class PhysicalCharacteristics
    {
        [PrimaryKey]
        public string CrewId { get; set; }

        public string HeightInCm { get; set; }

        public string WeightInKg { get; set; }

        public string HairColour { get; set; }

        public string EyeColour { get; set; }

        public string BloodGroup { get; set; }
    }
}
