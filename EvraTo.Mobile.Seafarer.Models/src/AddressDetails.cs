namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The address of a next of kin.
    /// </summary>
    public class AddressDetails
    {
        public string AddressLine1 { get; set; }

        public string City { get; set; }

        public string CountryId { get; set; }
    }
}
