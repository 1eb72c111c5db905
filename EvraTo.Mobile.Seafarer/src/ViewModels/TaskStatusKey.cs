namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Task status codes that decide whether a document task still takes an upload. Open matches
    /// the task service's open code; Overdue follows its last code (Deleted = 60).
    /// </summary>
    public enum TaskStatusKey
    {
        Open = 0,
        Overdue = 70
    }
}
