/*
 * Where a safety observation was made: Vessel 4, Site 2; neither is 0.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum SafetyObservationLocationType
    {
        Vessel = 4,
        Site = 2
    }
}
