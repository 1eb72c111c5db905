namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The mobilisation cell looking after the crew member.
    /// </summary>
    public class MobilisationCell
    {
        public string Name { get; set; }
    }
}
