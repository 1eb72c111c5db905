/*
 * Holds one contact entry, giving its communication type, value and telex prefix, and ties it to a
 * pool id.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class ContactDetail
    {
        public string Id { get; set; }
        public string PoolId { get; set; }
        public string CommunicationType { get; set; }
        public string TelexPrefix { get; set; }
        public string Value { get; set; }
    }
}
