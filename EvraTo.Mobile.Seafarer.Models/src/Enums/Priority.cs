/*
 * Task priority: High 0, Medium 10, Low 20; ToTasks sends number and name.
 */
namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum Priority
    {
        High,
        Medium = 10,
        Low = 20
    }
}
