/*
 * Plain flag holders, with no change notification, that decide which safety observation lookup
 * fields are shown. SafetyObservationDropdownVisibilty has eighteen flags, all false by default.
 * Each of the two sites, vessel and office, has one flag for each pairing of an observation kind
 * with a field.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The flags come in groups of three for vessel and office times unsafe act, unsafe condition
    /// and safe act. Each group covers potential consequence, operation, and a kind-specific list
    /// (unsafe act, unsafe condition or positive observation). Vessel groups use ship operation and
    /// office groups use office operation.
    /// </summary>
    public class SafetyObservationDropdownVisibilty
    {
        public bool VesselHazoccUnsafeActShowPotentialConsequence { get; set; } = false;
        public bool VesselHazoccUnsafeActShowShipOperation { get; set; } = false;
        public bool VesselHazoccUnsafeActShowUnsafeActDropdown { get; set; } = false;
        public bool VesselHazoccUnsafeConditionShowPotentialConsequence { get; set; } = false;
        public bool VesselHazoccUnsafeConditionShowShipOperation { get; set; } = false;
        public bool VesselHazoccUnsafeConditionShowUnsafeConditionDropdown { get; set; } = false;
        public bool VesselHazoccSafeActShowPotentialConsequence { get; set; } = false;
        public bool VesselHazoccSafeActShowShipOperation { get; set; } = false;
        public bool VesselHazoccSafeActShowPositiveObservation { get; set; } = false;

        /// <summary>
        /// The office flags mirror the vessel block above one for one, with OfficeOperation in
        /// place of ShipOperation.
        /// </summary>
        public bool OfficeHazoccUnsafeActShowPotentialConsequence { get; set; } = false;
        public bool OfficeHazoccUnsafeActShowOfficeOperation { get; set; } = false;
        public bool OfficeHazoccUnsafeActShowUnsafeActDropdown { get; set; } = false;
        public bool OfficeHazoccUnsafeConditionShowPotentialConsequence { get; set; } = false;
        public bool OfficeHazoccUnsafeConditionShowOfficeOperation { get; set; } = false;
        public bool OfficeHazoccUnsafeConditionShowUnsafeConditionDropdown { get; set; } = false;
        public bool OfficeHazoccSafeActShowPotentialConsequence { get; set; } = false;
        public bool OfficeHazoccSafeActShowOfficeOperation { get; set; } = false;
        public bool OfficeHazoccSafeActShowPositiveObservation { get; set; } = false;
    }

    /// <summary>
    /// Unlike the class above, all three flags default to true, so a new instance shows every
    /// section until a flag is cleared.
    /// </summary>
    public class SafetyObservationLookupVisibility
    {
        public bool ShowPotentialConsequences { get; set; } = true;
        public bool ShowUnSafeActOrCondition { get; set; } = true;
        public bool ShowOperation { get; set; } = true;
    }
}
