namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One V-Loyalty registration: the crew id it belongs to and its status number.
    /// </summary>
    public class VLoyaltyUserRegistration
    {
        public string CrewId { get; set; }

        public int Status { get; set; }
    }
}
