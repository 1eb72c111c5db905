namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Address of a web form or a message's link with its query string; Value is the link's text.
    /// </summary>
    public class URLData
    {
        public string Value { get; set; }

        public string Url { get; set; }

        public string QueryParameters { get; set; }
    }
}
