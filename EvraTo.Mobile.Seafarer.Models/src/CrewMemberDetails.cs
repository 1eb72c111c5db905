/*
 * Holds the crew member's personal and contact details as one SQLite row in the crewmemberdetails
 * table. CrewId is the primary key, so there is at most one row per crew id, and every other
 * property is a plain column.
 */
using System;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Personal and contact details of the crew member, kept locally by crew id.
    /// </summary>
    [Table("crewmemberdetails")]
    public class CrewMemberDetails
    {
        [PrimaryKey]
        public string CrewId { get; set; }

        public string PCN { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public string Gender { get; set; }

        /// <summary>
        /// Nullable, so an unknown birth date is stored as NULL rather than as DateTime.MinValue,
        /// which NextOfKinDetails uses.
        /// </summary>
        public DateTime? DOB { get; set; }

        public string Nationality { get; set; }

        /// <summary>
        /// Rank and RankId, like MaritalStatus and MaritalStatusId, are separate columns, and
        /// setting one does not change the other.
        /// </summary>
        public string Rank { get; set; }

        public string RankId { get; set; }

        public string MaritalStatus { get; set; }

        public string MaritalStatusId { get; set; }

        public string PlaceOfBirth { get; set; }

        public string FriendlyStatus { get; set; }

        public string NearestAirport { get; set; }

        public string CrewEmailAdd { get; set; }

        public string CrewPrimaryEmailId { get; set; }

        public string CrewPrimaryMobileNumber { get; set; }

        public string CrwTelephone1 { get; set; }

        public string CrewSocialSecNo { get; set; }

        public string CrewSocialSecOrigin { get; set; }

        public string CrewTaxNo { get; set; }

        public string CrewTaxOrigin { get; set; }
    }
}
