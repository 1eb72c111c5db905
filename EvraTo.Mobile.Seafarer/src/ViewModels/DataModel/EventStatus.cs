/*
 * Event states numbered implicitly from 0, which makes Active the default value.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels.DataModel
{
    public enum EventStatus
    {
        Active,
        Respond,
        Accepted,
        Rejected,
        Cancelled,
        Completed
    }
}
