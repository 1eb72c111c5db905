/*
 * Event kinds numbered from 1, so the default value 0 names no category.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public enum EventCategory
    {
        Service = 1,
        Flight = 2,
        Task = 3,
        OnlineMeeting = 4,
        PhysicalMeeting = 5,
    }
}
