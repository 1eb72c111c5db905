/*
 * A vaccine provider with its id, name and required dose count.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class VaccineProvider
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int RequiredDoses { get; set; }
    }
}
