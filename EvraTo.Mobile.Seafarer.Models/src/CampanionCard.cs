/*
 * Holds one companion card's data: the ids that link it to a crew member and a customer, the names
 * printed on it, contact details, status, errors and audit fields. It has no behaviour, and any
 * field may be null until something assigns it.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CampanionCard
    {
        public string CcxId { get; set; }

        public string CrwId { get; set; }

        public string CrwPid { get; set; }

        public string CpcId { get; set; }

        public string CompanionCustomerId { get; set; }

        /// <summary>
        /// Defaults to false when never assigned, as does IsCancelled.
        /// </summary>
        public bool IsVirtualCard { get; set; }

        public string PrintLine1Forename { get; set; }

        public string PrintLine2Surname { get; set; }

        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public string Errors { get; set; }

        public string Status { get; set; }

        public string StatusName { get; set; }

        public bool IsCancelled { get; set; }

        /// <summary>
        /// Nullable, so an unset creation or update time stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public string CreatedByDisplayName { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        public string UpdatedByDisplayName { get; set; }

        public string CardImage { get; set; }

        public string DisplayName { get; set; }

        public string BankName { get; set; }

        public string MobilePhoneCountry { get; set; }
    }
}
