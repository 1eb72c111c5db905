/*
 * Row model for the taskAdditionalData SQLite table, also filled from JSON, that attaches one
 * typed extra item to a task. The item is tied to its Tasks row by TasksId, and its payload sits
 * one-to-one in a TaskAdditionalDataValue linked by TaskAdditionalDataValueId.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("taskAdditionalData")]
    public class TaskAdditionalData
    {
        /// <summary>
        /// The one-to-many relation on Tasks.AdditionalData finds this row's children through this
        /// column.
        /// </summary>
        [ForeignKey(typeof(Tasks))]
        public string TasksId { get; set; }

        [JsonProperty("TaskAdditionalDataId"), PrimaryKey, AutoIncrement]
        public int TaskAdditionalDataId { get; set; }

        [JsonProperty("Type"), Column("type")]
        public int? Type { get; set; }

        [JsonProperty("TypeDescription"), Column("typeDescription")]
        public string TypeDescription { get; set; }

        [ForeignKey(typeof(TaskAdditionalDataValue))]
        public string TaskAdditionalDataValueId { get; set; }

        [JsonProperty("Value"), OneToOne]
        public TaskAdditionalDataValue Value { get; set; }
    }
}
