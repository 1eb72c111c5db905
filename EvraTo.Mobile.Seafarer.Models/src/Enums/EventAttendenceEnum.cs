/*
 * Whether an event was attended; NotAttended is 0, the default value.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum EventAttendenceEnum
    {
        NotAttended,
        Attended
    }
}
