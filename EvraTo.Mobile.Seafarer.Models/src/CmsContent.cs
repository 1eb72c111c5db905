using System.Net;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One block of a CMS story body. component says what it is ("text", "image", "video" or
    /// "link"); a text block's type is its HTML tag (p, h1...h6) and strong "true" makes it bold.
    /// </summary>
    public class CmsContent
    {
        public string text { get; set; }
        public string type { get; set; }
        public string strong { get; set; }
        public string component { get; set; }
        public string image { get; set; }
        public string style { get; set; }
        public string height { get; set; }
        public string alt_text { get; set; }
        public string video { get; set; }
        public string link { get; set; }

        /// <summary>
        /// The block as an HTML fragment, to be joined with the other blocks of the story.
        /// </summary>
        public string GetHtml()
        {
            string styleAttribute = string.IsNullOrWhiteSpace(style) ? string.Empty : $" style='{WebUtility.HtmlEncode(style)}'";
            string heightAttribute = string.IsNullOrWhiteSpace(height) ? string.Empty : $" height='{WebUtility.HtmlEncode(height)}'";
            switch (component?.ToLowerInvariant())
            {
                case "image":
                    return $"<img src='{WebUtility.HtmlEncode(image)}' alt='{WebUtility.HtmlEncode(alt_text)}'{heightAttribute}{styleAttribute} />";
                case "video":
                    return $"<video src='{WebUtility.HtmlEncode(video)}' controls{heightAttribute}{styleAttribute}></video>";
                case "link":
                    return $"<a href='{WebUtility.HtmlEncode(link)}'{styleAttribute}>{WebUtility.HtmlEncode(text ?? link)}</a>";
                default:
                    string tag = type != null && System.Text.RegularExpressions.Regex.IsMatch(type, "^(p|h[1-6])$") ? type : "p";
                    string content = WebUtility.HtmlEncode(text ?? string.Empty);
                    if (string.Equals(strong, "true", System.StringComparison.OrdinalIgnoreCase))
                    {
                        content = $"<strong>{content}</strong>";
                    }
                    return $"<{tag}{styleAttribute}>{content}</{tag}>";
            }
        }
    }
}
