/*
 * Plain data holders for an appraisal record: identifiers, rank and vessel, the reporting period,
 * free-text fields, a per-category count summary and a question list. Neither class has logic or
 * change notification.
 */
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
	public class AppraisalLegacy
	{
		public string CrewId { get; set; }
		public string AppraisalId { get; set; }
		public string AppraisalComments { get; set; }
		public string Rank { get; set; }
		public string VesselName { get; set; }
		public string Template { get; set; }
		/// <summary>
		/// Non-nullable, so an unset date reads as DateTime.MinValue rather than null.
		/// </summary>
		public DateTime ReportDate { get; set; }
		public DateTime PeriodFrom { get; set; }
		public DateTime PeriodTo { get; set; }
		public string Reason { get; set; }
		public string Promote { get; set; }
		public AppraisalLegacySummary Summary { get; set; }
		public List<AppraisalLegacyQuestion> Questions { get; set; }
	}

	public class AppraisalLegacySummary
	{
		public int Exceptional { get; set; }
		public int Good { get; set; }
		public int Satisfactory { get; set; }
		public int ImprovementRequired { get; set; }
		public int Poor { get; set; }
	}
}
