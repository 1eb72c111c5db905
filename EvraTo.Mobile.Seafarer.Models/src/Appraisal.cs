/*
 * Appraisal record holding review dates, names, comments, summary and sections. It also has two
 * computed properties: a status colour for Xamarin.Forms and a joined master name.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class Appraisal
    {
        public string AppraisalId { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime ReviewStartDate { get; set; }
        public DateTime ReviewEndDate { get; set; }
        public string AppraiseeComment { get; set; }
        public bool IsAgreedBySeaferer { get; set; }
        public bool IsConsiderForPromotion { get; set; }
        public string AppraiserForename { get; set; }
        public string AppraiserSurname { get; set; }
        public string MasterComment { get; set; }
        public string Rank { get; set; }
        public string VesselName { get; set; }
        public string VesselMaster { get; set; }
        public string AppraisalStatusShortCode { get; set; }
        public string AppraisalStatus { get; set; }
        /// <summary>
        /// Lowercases AppraisalStatus before matching, so "Complete" and "COMPLETE" both map to the
        /// first colour. A null status passes null through and gets the default colour.
        /// </summary>
        public Color StatusColor => GetStatusColor(AppraisalStatus?.ToLower());
        public string AppraisalType { get; set; }
        public string Reason { get; set; }
        public string AppraisalComment { get; set; }
        public Summary Summary { get; set; }
        public string SignedBy { get; set; }
        public DateTime? SigningDate { get; set; }
        public List<AppraisalSection> AppraisalSections { get; set; }
        public DateTime ReviewedOn { get; set; }
        public string AppraiserRank { get; set; }
        public string MasterForename { get; set; }
        public string MasterSurname { get; set; }

        public string SubmittedByForename { get; set; }

        public string SubmittedBySurname { get; set; }

        public string OfficeUserForename { get; set; }

        public string OfficeUserSurname { get; set; }

        /// <summary>
        /// Only MasterForename decides: a forename "A" with a null surname gives "A " with a
        /// trailing space, and a surname with a null forename gives null.
        /// </summary>
        public string Master => MasterForename != null ? $"{MasterForename} {MasterSurname}" : null;

        /// <summary>
        /// Non-nullable, so it is DateTime.MinValue when never set, while SigningDate is nullable.
        /// </summary>
        public DateTime SeafererAgreedOnDate { get; set; }

        public SeafarerAgreedOnMetaData SeafarerAgreedOnMetaData { get; set; }
        public string AppraiserName { get; set; }
        public bool ShowDecalarationPanel { get; set; }
        public bool ShowRejectButton { get; set; }

        /// <summary>
        /// Matches exactly "complete" and "rejected"; every other value, null included, falls to
        /// the default branch.
        /// </summary>
        private Color GetStatusColor(string status)
        {
            switch (status)
            {
                case "complete":
                    return Color.FromHex("#23d3a4");
                case "rejected":
                    return Color.FromHex("#d91a1d");
                default:
                    // Color.FromHex accepts a value with no leading #, so this still parses as a
                    // hex colour.
                    return Color.FromHex("faa606");
            }
        }
    }
}
