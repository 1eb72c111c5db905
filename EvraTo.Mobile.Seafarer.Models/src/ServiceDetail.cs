/*
 * A crew member's service period on one vessel, with every property raising PropertyChanged
 * through Prism's SetProperty. DateSummary is the only derived value. Its getter builds a label
 * from the other properties on every read and ignores its own stored value except for one
 * MovementType. Setting VesselName, RankDescription or the dates raises a change only for that
 * property, not for DateSummary.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// REST : Service detail object for a crew member. Defines their movement in time as they 
    /// moved across different vessels.
    /// This still uses a string identifier for Id. So not proper GUID's are being used here
    /// </summary>
    public class ServiceDetail : BindableBase
    {
        /// <summary>
        /// Not a GUID but a string representation of a number.
        /// </summary>
        private string _crewServiceId;

        /// <summary>
        /// Held as text. Only string equality applies to it, not numeric ordering.
        /// </summary>
        public string CrewServiceId
        {
            get => _crewServiceId;
            set => SetProperty(ref _crewServiceId, value);
        }
        private string _vesselId;

        public string VesselId
        {
            get => _vesselId;
            set => SetProperty(ref _vesselId, value);
        }

        private string _vesselName;

        public string VesselName
        {
            get => _vesselName;
            set => SetProperty(ref _vesselName, value);
        }

        private string _rankDescription;

        public string RankDescription
        {
            get => _rankDescription;
            set => SetProperty(ref _rankDescription, value);
        }

        private string _accountingId;

        public string AccountingId
        {
            get => _accountingId;
            set => SetProperty(ref _accountingId, value);
        }

        private string _rankShortCode;

        public string RankShortCode
        {
            get => _rankShortCode;
            set => SetProperty(ref _rankShortCode, value);
        }

        private DateTime? _serviceStartDate;

        /// <summary>
        /// Nullable, so open or unknown dates hold null. That shows up as an empty slot in
        /// DateSummary.
        /// </summary>
        public DateTime? ServiceStartDate
        {
            get => _serviceStartDate;
            set => SetProperty(ref _serviceStartDate, value);
        }

        private DateTime? _serviceEndDate;

        public DateTime? ServiceEndDate
        {
            get => _serviceEndDate;
            set => SetProperty(ref _serviceEndDate, value);
        }

        private string _movementType;

        public string MovementType
        {
            get => _movementType;
            set => SetProperty(ref _movementType, value);
        }

        private string _dateSummary;

        public string DateSummary
        {

            // Computed on each read. The value passed to the setter is returned only in the
            // MovementType case below.
            get
            {
                // The comparison is ordinal and case-sensitive, so only the exact literal returns
                // the stored _dateSummary. The whitespace check before it never changes the
                // result, because Equals is already false for null or blank input.
                if (!string.IsNullOrWhiteSpace(MovementType) && "test".Equals(MovementType))
                    return _dateSummary;

                // When VesselName is not null, the vessel heads the label; otherwise MovementType
                // does. MMM yy follows the current culture. For example, VesselName "Alpha", rank
                // "Master" and dates 15 Mar 2021 to 1 Sep 2021 give "Alpha-Master (Mar 21 - Sep
                // 21)" in English. A null end date gives "Alpha-Master (Mar 21 - )".
                return VesselName != null ? $"{VesselName}-{RankDescription} ({ServiceStartDate:MMM yy} - {ServiceEndDate:MMM yy})" :
                    $"{MovementType}-{RankDescription} ({ServiceStartDate:MMM yy} - {ServiceEndDate:MMM yy})";

            }
            // Stores the value and raises PropertyChanged. Outside the special MovementType case,
            // reads still return the computed label.
            set => SetProperty(ref _dateSummary, value);
        }

        private string _contractCurrency;
        /// <summary>
        /// Plain currency text with change notification. This class does not check it.
        /// </summary>
        public string ContractCurrency
        {
            get => _contractCurrency;
            set => SetProperty(ref _contractCurrency, value);
        }
    }

}
