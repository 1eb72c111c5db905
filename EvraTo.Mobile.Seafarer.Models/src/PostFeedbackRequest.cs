namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// App rating and optional suggestions sent from the feedback popup.
    /// </summary>
    public class PostFeedbackRequest
    {
        public int rating { get; set; }

        public string encodedText { get; set; }

        public optionalData optionalData { get; set; }
    }

    /// <summary>
    /// The assignment the rating is for and the encoded suggestion again as its title.
    /// </summary>
    public class optionalData
    {
        public string SetId { get; set; }

        public string Title { get; set; }
    }
}
