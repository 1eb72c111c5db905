/*
 * Outcome kind of a task; ToTasks sends both its number and name.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum OutcomeType
    {
        Message,
        Actionable = 10
    }
}
