/*
 * Row model for the taskNotes table. It holds one task note keyed by its JSON Id and is tied to
 * its Tasks row through the tasksid column that Tasks.Notes reads.
 */
using Newtonsoft.Json;
using System;
using SQLite;


namespace EvraTo.Mobile.Seafarer.Models
{
    using Newtonsoft.Json;
    using SQLiteNetExtensions.Attributes;

    [Table("taskNotes")]
    public class TaskNotes
    {
        [ForeignKey(typeof(Tasks))]
        [Column("tasksid")]
        public string TasksId { get; set; }
        [JsonProperty("Id"), PrimaryKey]
        public string Id { get; set; }
        [JsonProperty("Content"), Column("content")]
        public string Content { get; set; }
        [JsonProperty("CreatedDate"), Column("createdDate")]
        public DateTime CreatedDate { get; set; }
    }
}
