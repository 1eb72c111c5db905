/*
 * Stores each next of kin as a SQLite row keyed by NextOfKinId. CrewId is a plain column, so one
 * crew member can have several rows.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A next of kin of the crew member. IsCancelled set to true deletes it on the server.
    /// </summary>
    [Table("nextofkindetails")]
    public class NextOfKinDetails
    {
        [PrimaryKey]
        public string NextOfKinId { get; set; }

        public string CrewId { get; set; }

        public string Name { get; set; }

        public string MiddleNames { get; set; }

        public string Surname { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Not nullable, so an unset birth date is DateTime.MinValue.
        /// </summary>
        public DateTime DOB { get; set; }

        public string GenderId { get; set; }

        public string NationalityId { get; set; }

        public string RelationshipTypeId { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsCancelled { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// ContactDetails and AddressDetails are not stored in this table and are null after a
        /// read.
        /// </summary>
        [Ignore]
        public List<ContactDetails> ContactDetails { get; set; }

        [Ignore]
        public AddressDetails AddressDetails { get; set; }
    }
}
