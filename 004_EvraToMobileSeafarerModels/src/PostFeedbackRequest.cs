namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// App rating and optional suggestions sent from the feedback popup.
    /// </summary>
    public class PostFeedbackRequest
    {
        public int rating { get; set; }

        public string encodedText { get; set; }

        public string optionalData { get; set; }
    }
}
