/*
 * A vaccine type: its identifier and description.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class VaccineType
    {
        public string Identifier { get; set; }

        public string Description { get; set; }
    }
}
