namespace EvraTo.Mobile.Seafarer.ViewModels
{
    /// <summary>
    /// Task type codes the task detail page tells apart; a video task labels its upload button as
    /// an attachment.
    /// </summary>
    public enum TaskType
    {
        Video = 3
    }
}
