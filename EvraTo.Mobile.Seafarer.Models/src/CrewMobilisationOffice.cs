namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The crew member's mobilisation office.
    /// </summary>
    public class CrewMobilisationOffice
    {
        public string CompanyName { get; set; }
    }
}
