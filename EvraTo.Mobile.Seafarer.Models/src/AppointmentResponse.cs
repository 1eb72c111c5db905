/*
 * JSON shape of a task content item addressed to a recipient, with its text wrapped in a nested
 * Content object.
 */
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AppointmentResponse
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("TaskId")]
        public string TaskId { get; set; }

        [JsonProperty("RecipientId")]
        public string RecipientId { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Numeric content type whose text name arrives separately in ContentType.
        /// </summary>
        [JsonProperty("ContentTypeId")]
        public int ContentTypeId { get; set; }

        [JsonProperty("ContentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// A missing or null "Content" key leaves this null, so reading Content.Text needs a null
        /// check.
        /// </summary>
        [JsonProperty("Content")]
        public Content Content { get; set; }
    }

    public class Content
    {
        [JsonProperty("Text")]
        public string Text { get; set; }
    }
}
