/*
 * Holds one marital status option as an Identifier and a Description.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class MaritalStatus
    {
        public string Identifier { get; set; }

        public string Description { get; set; }
    }
}
