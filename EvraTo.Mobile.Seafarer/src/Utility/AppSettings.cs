/*
 * Holds app-wide values that are set at runtime: the token API response, the crew id and whether
 * the calendar notification is shown.
 */
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;


namespace EvraTo.Mobile.Seafarer.Utility
{
    public class AppSettings:IAppSettings
    {
        public VResponse TokenApiResponse { get; set; }

        public string CrewId { get; set; }

        public bool IsCalendarNotificationVisible { get; set; }
    }
}
