/*
 * Row model for the tasks table, filled from the task JSON. SQLiteNetExtensions links it to
 * related rows: AdditionalData and Notes are one-to-many children found by their TasksId columns,
 * and OutcomeDocumentData is a one-to-one reached through DocumentTypeId. Cascading reads, writes
 * and deletes reach the two child lists only through the extension's recursive calls. A plain
 * sqlite-net Get leaves all three relations null. TaskStatusUpdateResponse, in the same file,
 * carries the outcome of a status change call.
 */
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    [Table("tasks")]
    public class Tasks
    {
        /// <summary>
        /// A string key taken from the JSON Id. A plain sqlite-net Insert of a second task with the
        /// same Id fails, while InsertOrReplace overwrites the earlier row.
        /// </summary>
        [JsonProperty("Id"), PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// There is no JsonProperty here, but Newtonsoft still matches this property by its name.
        /// </summary>
        [Column("crewid")]
        public string CrewId { get; set; }

        [JsonProperty("RecipientId"), Column("recipientid")]
        public string RecipientId { get; set; }

        [JsonProperty("TaskType"), Column("tasktype")]
        public int TaskType { get; set; }

        [JsonProperty("TaskTypeDescription"), Column("tasktypedescription")]
        public string TaskTypeDescription { get; set; }

        [JsonProperty("Priority"), Column("priority")]
        public int Priority { get; set; }

        [JsonProperty("PriorityDescription"), Column("prioritydescription")]
        public string PriorityDescription { get; set; }

        [JsonProperty("AffectedCrewId"), Column("affectedcrewId")]
        public string AffectedCrewId { get; set; }

        [JsonProperty("ShipsureUserId"), Column("shipsureuserid")]
        public string ShipsureUserId { get; set; }

        [JsonProperty("ApiUserId"), Column("apiuserid")]
        public string ApiUserId { get; set; }

        [JsonProperty("VesselId"), Column("vesselid")]
        public string VesselId { get; set; }

        /// <summary>
        /// DueDateUTC, StatusChangedDateUTC, TaskReadDateUTC and ServiceStartDate are kept as raw
        /// text. Ordering or comparing them compares strings, which follows date order only if
        /// every value uses the same fixed format.
        /// </summary>
        [JsonProperty("DueDateUTC"), Column("duedateutc")]
        public string DueDateUTC { get; set; }

        [JsonProperty("Status"), Column("status")]
        public int Status { get; set; }

        [JsonProperty("StatusDescription"), Column("statusdescription")]
        public string StatusDescription { get; set; }

        [JsonProperty("StatusChangedByUserId"), Column("statuschangedbyuserid")]
        public string StatusChangedByUserId { get; set; }

        [JsonProperty("StatusChangedDateUTC"), Column("statuschangeddateutc")]
        public string StatusChangedDateUTC { get; set; }

        [JsonProperty("TaskReadDateUTC"), Column("taskreaddateutc")]
        public string TaskReadDateUTC { get; set; }

        [JsonProperty("HasBeenRead"), Column("hasbeenread")]
        public bool HasBeenRead { get; set; }

        [JsonProperty("IsOverdue"), Column("isoverdue")]
        public bool IsOverdue { get; set; }

        [JsonProperty("CanTaskBeMarkedAsCompletedByUser"), Column("cantaskbemarkedascompletedbyuser")]
        public bool CanTaskBeMarkedAsCompletedByUser { get; set; }

        [JsonProperty("OutcomeType"), Column("outcometype")]
        public int OutcomeType { get; set; }

        [JsonProperty("OutcomeTypeDescription"), Column("outcometypedescription")]
        public string OutcomeTypeDescription { get; set; }

        [JsonProperty("Title"), Column("title")]
        public string Title { get; set; }

        /// <summary>
        /// CascadeOperation.All lets recursive insert, read and delete of a task carry on to each
        /// TaskAdditionalData row, which is matched back through its TasksId column.
        /// </summary>
        [JsonProperty("AdditionalData"), OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TaskAdditionalData> AdditionalData { get; set; }

        [ForeignKey(typeof(OutcomeDocumentData))]
        [Column("documenttypeid")]
        public string DocumentTypeId { get; set; }

        /// <summary>
        /// This relation declares no cascade options, so recursive saves of a task do not write
        /// this object's own row. That row must be stored separately for the link to resolve when
        /// read.
        /// </summary>
        [JsonProperty("OutcomeDocumentData"), OneToOne]
        public OutcomeDocumentData OutcomeDocumentData { get; set; }

        [JsonProperty("Notes"), OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TaskNotes> Notes { get; set; }

        [JsonProperty("ContractLengthDays"), Column("contractlengthdays")]
        public int? ContractLengthDays { get; set; }

        [JsonProperty("ServiceRecordId"), Column("servicerecordid")]
        public string ServiceRecordId { get; set; }

        [JsonProperty("ServiceStartDate"), Column("servicestartdate")]
        public string ServiceStartDate { get; set; }

        [JsonProperty("VesselName"), Column("vesselname")]
        public string VesselName { get; set; }

        [JsonProperty("ResponseDataTypeId"), Column("responsedatatypeid")]
        public int? ResponseDataTypeId { get; set; }

        [JsonProperty("ResponseDataTypeName"), Column("responsedatatypename")]
        public string ResponseDataTypeName { get; set; }

        [JsonProperty("TaskDescription"), Column("taskdescription")]
        public string TaskDescription { get; set; }

        /// <summary>
        /// JsonIgnore with a Column keeps TaskGroupDescription and TaskTitle in the local table but
        /// out of JSON. App code must set them after deserializing a task.
        /// </summary>
        [JsonIgnore, Column("taskgroupdescription")]
        public string TaskGroupDescription { get; set; }

        [JsonIgnore, Column("tasktitle")]
        public string TaskTitle { get; set; }

        /// <summary>
        /// The internal setter means only this assembly can assign this property. Newtonsoft skips
        /// non-public setters by default, so JSON does not fill it.
        /// </summary>
        public string CrewDocumentRecordId { get; internal set; }
    }


    /// <summary>
    /// Result of a task status update: OperationSuccess, plus ErrorMessage and BusinessException
    /// for detail when the operation did not succeed.
    /// </summary>
    public class TaskStatusUpdateResponse
    {
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("OperationSuccess")]
        public bool OperationSuccess { get; set; }

        [JsonProperty("BusinessException")]
        public BusinessException BusinessException { get; set; }
    }
}
