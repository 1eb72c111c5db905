/*
 * Airport lookup entry with a display label built from its code and name.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class AirportDetails
    {
        public string Id { get; set; }
        public string AirportName { get; set; }
        public string CountryId { get; set; }
        public string State { get; set; }
        public string AirportExtendedDesc { get; set; }
        public string AirportDisplayName
        {
            get
            {
                // Example: Id "ABC" and AirportName "Central" give "ABC - Central"; a null part
                // becomes empty, so a null Id gives " - Central".
                return Id + " - " + AirportName;
            }
        }
        public bool IsOpen { get; set; }
    }
}
