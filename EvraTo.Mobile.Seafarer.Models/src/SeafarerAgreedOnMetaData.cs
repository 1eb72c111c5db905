/*
 * Plain data holder with an identifier, machine, network and user-agent details, a time zone name,
 * a daylight-saving flag, and local and UTC timestamps.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
	public class SeafarerAgreedOnMetaData
	{
		public string Id { get; set; }
		public string MachineName { get; set; }
		public string RemoteIp { get; set; }
		public string OsVersion { get; set; }
		public string UserAgent { get; set; }
		public string TimeZoneName { get; set; }
		public bool TimeDaylightSavings { get; set; }
		public DateTime TimeLocal { get; set; }
		public DateTime TimeUTC { get; set; }
	}
}
