namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Address of a web form with its query string.
    /// </summary>
    public class URLData
    {
        public string Url { get; set; }

        public string QueryParameters { get; set; }
    }
}
