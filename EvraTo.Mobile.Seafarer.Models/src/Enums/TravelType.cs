/*
 * Crew change travel direction: Onsigner 10, Offsigner 20; no member is 0.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum TravelType
    {
        Onsigner = 10,
        Offsigner = 20
    }
}
