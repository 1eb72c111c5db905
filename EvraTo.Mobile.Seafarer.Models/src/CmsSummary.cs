using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// CMS summary.
    /// </summary>
    public class CmsSummary
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        /// <value>The summary.</value>
        public string Summary { get; set; }

        /// <summary>
        /// Gets or sets the image URI.
        /// </summary>
        /// <value>The image URI.</value>
        public Uri ImageUri { get; set; }
    }
}
