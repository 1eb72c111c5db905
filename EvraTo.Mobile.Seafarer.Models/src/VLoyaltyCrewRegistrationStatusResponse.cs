/*
 * The crew member's V-Loyalty registration status: name, e-mail, status, dates, points and points
 * text, kept as a row in SQLite. The registrations in Data are not stored.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using SQLite;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class VLoyaltyCrewRegistrationStatusResponse : BindableBase
    {
        /// <summary>
        /// AutoIncrement lets SQLite assign Id when the row is inserted. Until then it is 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("Id")]
        public int Id { get; set; }

        [Column("CrewId")]
        public string CrewId { get; set; }

        [Column("Firstname")]
        public string Firstname { get; set; }

        [Column("Surname")]
        public string Surname { get; set; }

        [Column("Email")]
        public string Email { get; set; }

        [Column("RegistrationStatus")]
        public string RegistrationStatus { get; set; }

        [Column("RegistrationDate")]
        public DateTime? RegistrationDate { get; set; }

        [Column("LastDataRefreshDate")]
        public DateTime? LastDataRefreshDate { get; set; }

        /// <summary>
        /// Nullable, so a reply without points stays null rather than 0.
        /// </summary>
        [Column("PointsTotal")]
        public int? PointsTotal { get; set; }

        [Column("VloyaltyPointText")]
        public string VloyaltyPointText { get; set; }

        /// <summary>
        /// Every V-Loyalty registration under the crew member's e-mail, by crew id and status.
        /// </summary>
        [Ignore]
        public List<VLoyaltyUserRegistration> Data { get; set; }
    }
}
