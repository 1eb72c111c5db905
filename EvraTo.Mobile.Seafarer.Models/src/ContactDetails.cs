namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A phone number or e-mail address of a next of kin.
    /// </summary>
    public class ContactDetails
    {
        public string ContactId { get; set; }

        public string CommunicationTypeId { get; set; }

        public string CommunicationTypeDescription { get; set; }

        public string ContactValue { get; set; }

        public string CountryId { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsActive { get; set; }
    }
}
