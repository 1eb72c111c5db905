/*
 * A task assigned to the crew member, as the service sends it, with its type, due date, outcome,
 * additional data, priority, status and group. Three flags are computed on each read: IsOverdue,
 * HasBeenRead and IsComplete. ToTasks copies a detail into the Tasks model, turning enums into a
 * number plus a name and dates into strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraTo.Mobile.Seafarer.Models
{
    using Enums;

    public class UserTaskDetail
    {
        public string TaskId { get; set; }

        public string TaskRecipientId { get; set; }

        public string TaskTitle { get; set; }

        public string TaskDescription { get; set; }

        public int TaskTypeId { get; set; }

        public string TaskTypeTitle { get; set; }

        public string TaskTypeGuideline { get; set; }

        public DateTime? DueDateUtc { get; set; }

        /// <summary>
        /// Computed on every read: null gives false, and a due date equal to the current UTC time
        /// already counts as overdue.
        /// </summary>
        public bool IsOverdue => DueDateUtc != null && DueDateUtc <= DateTime.UtcNow;

        public bool CanTaskBeMarkedAsCompletedByUser { get; set; }

        public OutcomeType OutcomeType { get; set; }

        public List<AdditionalData> AdditionalData { get; set; }

        public bool HasAdditionalData { get; set; }

        public int? ContractLengthDays { get; set; }

        public DateTime? ServiceStartDate { get; set; }

        public string VesselName { get; set; }

        public int? ResponseDataTypeId { get; set; }

        public TaskDocumentData OutcomeDocumentData { get; set; }

        public DateTime? TaskReadDateUTC { get; set; }

        /// <summary>
        /// True once any read date is set, whatever its value.
        /// </summary>
        public bool HasBeenRead => TaskReadDateUTC.HasValue;

        public Priority Priority { get; set; }

        public Status Status { get; set; }

        public DateTime? StatusChangedDateUTC { get; set; }

        public string Category { get; set; }

        public string TaskGroupName { get; set; }

        public string CrewDocumentRecordId { get; set; }

        // Task Campaign Data
        public TaskCampaignData CampaignData { get; set; }

        /// <summary>
        /// True only for Completed; Cancelled or Deleted tasks are not complete.
        /// </summary>
        public bool IsComplete => Status == Status.Completed;

        /// <summary>
        /// Throws NullReferenceException on a null taskDetail, at the first property it reads.
        /// </summary>
        public static Tasks ToTasks(UserTaskDetail taskDetail)
        {
            // Enums become their number and name, so Priority Medium gives 10 and "Medium". Dates
            // use ToString, which follows the current culture. The flags IsOverdue and HasBeenRead
            // are copied as they stand at this call. AdditionalData is converted only when
            // HasAdditionalData is true and the list is not null; otherwise it is null.
            // ResponseDataTypeId 30 names "Appointment", while a value with no member, such as 35,
            // names "35".
            var task = new Tasks
            {
                Id = taskDetail.TaskId,
                RecipientId = taskDetail.TaskRecipientId,
                TaskType = taskDetail.TaskTypeId,
                TaskTypeDescription = taskDetail.TaskDescription,
                TaskDescription = taskDetail.TaskTypeGuideline,
                Priority = (int)taskDetail.Priority,
                PriorityDescription = taskDetail.Priority.ToString(),
                DueDateUTC = taskDetail.DueDateUtc?.ToString(),
                Status = (int)taskDetail.Status,
                StatusDescription = taskDetail.Status.ToString(),
                StatusChangedDateUTC = taskDetail.StatusChangedDateUTC?.ToString(),
                TaskReadDateUTC = taskDetail.TaskReadDateUTC?.ToString(),
                HasBeenRead = taskDetail.HasBeenRead,
                IsOverdue = taskDetail.IsOverdue,
                CanTaskBeMarkedAsCompletedByUser = taskDetail.CanTaskBeMarkedAsCompletedByUser,
                OutcomeType = (int)taskDetail.OutcomeType,
                OutcomeTypeDescription = taskDetail.OutcomeType.ToString(),
                Title = taskDetail.TaskTypeTitle,
                AdditionalData = taskDetail.HasAdditionalData ?
                    taskDetail.AdditionalData?.Select(x => Models.AdditionalData.ToTaskAdditionalData(x)).ToList() :
                    null,
                OutcomeDocumentData = TaskDocumentData.ToOutcomeDocumentData(taskDetail.OutcomeDocumentData),
                ContractLengthDays = taskDetail.ContractLengthDays,
                ServiceStartDate = taskDetail.ServiceStartDate?.ToString(),
                VesselId = taskDetail.VesselName,
                ResponseDataTypeId = taskDetail.ResponseDataTypeId,
                ResponseDataTypeName = taskDetail.ResponseDataTypeId == null ? null : ((AdditionalDataType)taskDetail.ResponseDataTypeId).ToString(),
                TaskGroupDescription = taskDetail.TaskGroupName,
                TaskTitle = taskDetail.TaskTitle,
                CrewDocumentRecordId = taskDetail.CrewDocumentRecordId
            };

            return task;
        }
    }
}
