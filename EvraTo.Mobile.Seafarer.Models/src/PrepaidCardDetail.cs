using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A payment (prepaid) card of the crew member. IsActive is the text "true" or "false".
    /// </summary>
    public class PrepaidCardDetail
    {
        public string Id { get; set; }

        public string CrewId { get; set; }

        public string BankName { get; set; }

        public string CardImage { get; set; }

        public DateTime? RegistrationDate { get; set; }

        public string IsActive { get; set; }

        public bool IsDefaultPayrollCard { get; set; }

        public bool IsEnabled { get; set; }

        public bool HasCompanionCard { get; set; }

        public int TotalCompanionCard { get; set; }

        public string UniqueCardIdentifier { get; set; }

        public string ClientName { get; set; }
    }
}
