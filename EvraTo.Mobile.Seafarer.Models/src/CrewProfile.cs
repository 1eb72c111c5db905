/*
 * Defines the shapes behind a crew profile completion check. CrewProfile keeps one flag per
 * profile section plus a list of documents, Document records one document's details and whether it
 * is complete, and CrewProfileCheckList holds one named row with a status, an edit flag and a
 * command parameter.
 */
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class CrewProfile
    {
        public string CrewId { get; set; }
        public bool ProfilePic { get; set; }
        public bool SocialSecurityAndTax { get; set; }
        public bool PersonalDetails { get; set; }
        /// <summary>
        /// Computed rather than stored: true only when both PrimaryEmail and PrimaryMobile are
        /// true, and PrimaryPhone plays no part. For example, email true and mobile false gives
        /// false.
        /// </summary>
        public bool ContactDetails
        {
            get { return PrimaryEmail && PrimaryMobile; }
        }

        public bool PrimaryEmail { get; set; }
        public bool PrimaryMobile { get; set; }
        public bool PrimaryPhone { get; set; }
        /// <summary>
        /// A public field, not a property, initialised to an empty list, so callers can add to it
        /// without a null check unless it is reassigned.
        /// </summary>
        public List<Document> Documents = new List<Document>();
        public bool PPE { get; set; }
        public bool Availability { get; set; }
        public bool NextOfKin { get; set; }
        public bool Addresses { get; set; }
        public bool PlaceOfBirth { get; set; }
        public bool MaritalStatus { get; set; }
        public bool PhysicalCharacteristics { get; set; }
        public bool InternationalAirport { get; set; }

    }

    public class Document
    {
        public string DocumentId { get; set; }
        public string Name { get; set; }
        public string RecordId { get; set; }
        public string Number { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string Country { get; set; }
        public bool IsCompleted { get; set; }
    }

    public class CrewProfileCheckList
    {
        public string Name { get; set; }
        public string CommandParameter { get; set; }
        public bool Status { get; set; }
        public bool EditAllowed { get; set; }
    }

}
