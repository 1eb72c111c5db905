/*
 * Task states with explicit values 0 and 10, so Open is the default.
 */
namespace EvraTo.Mobile.Seafarer.ViewModels
{
    public enum TaskStatus
    {
        Open = 0,
        Completed = 10,
    }
}
