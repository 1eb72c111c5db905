using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Title, text and picture shown for a piece of CMS content. The text is "summary" because a
    /// member may not share its class's name.
    /// </summary>
    public class Summary
    {
        public string Title { get; set; }

        public string summary { get; set; }

        public Uri ImageUri { get; set; }
    }
}
