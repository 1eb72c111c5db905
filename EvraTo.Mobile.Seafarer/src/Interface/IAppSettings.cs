/*
 * App-wide settings that can be read and written: a VResponse token reply, a crew id, and a flag
 * for showing the calendar notification.
 */
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Interface
{
  public  interface IAppSettings
    {
        VResponse TokenApiResponse { get; set; }
        string CrewId { get; set; }
        bool IsCalendarNotificationVisible { get; set; }
    }
}
