/*
 * Task status: Open is 0, the rest step by 10; IsComplete checks Completed.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum Status
    {
        Open,
        Completed = 10,
        Cancelled = 20,
        AwaitingRelease = 30,
        AwaitingApproval = 40,
        Unassigned = 50,
        Deleted = 60
    }
}
