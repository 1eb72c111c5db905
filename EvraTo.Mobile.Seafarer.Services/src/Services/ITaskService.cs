/*
 * Declares the asynchronous contract for user tasks. It covers listing tasks, including filtered
 * and by-type lists, updating a task's status, posting and reading appointment information, and
 * adding read receipts. It also covers fetching task, group and campaign details. The cancellation
 * token comes first in some members and last in others.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface ITaskService
    {
        //-----------------------------------
        /// <summary>This method returns task list</summary>
        //-----------------------------------
        Task<List<Tasks>> GetListOfTasks(CancellationToken ct, GetTasksRequest Params);

        /// <summary>
        /// Status is passed as a raw int rather than an enum. Nothing in the signature limits which
        /// numbers a caller may send.
        /// </summary>
        Task<TaskStatusUpdateResponse> UpdateTaskStatus(CancellationToken ct, string id, int status);


        Task<List<Tasks>> GetFilterListOfTasks(CancellationToken ct, GetTasksRequest Params);

        Task<string> PostInformation(CancellationToken ct, AppointmentResponse Params);

        Task<List<AppointmentResponse>> GetInformation(CancellationToken ct, string TaskId);
        Task<GenericResponse> AddReadReceipt(string taskId, CancellationToken ct);

        Task<List<Tasks>> GetListOfTasksByType(CancellationToken ct, string tasktype);

        Task<UserTaskGroup> GetTaskDetailByGroupTypeAndId(TaskGroupType groupType, string groupId, CancellationToken cancellationToken);
        /// <summary>
        /// Only this campaign list comes wrapped in Result, so callers unwrap it rather than
        /// receiving the list directly.
        /// </summary>
        Task<Result<List<UserTaskDetail>>> GetTaskCampaignDetails(bool cached, CancellationToken cancellationToken);
        Task<UserTaskDetail> GetTaskDetailsById(string taskId, CancellationToken cancellationToken);
        /// <summary>
        /// This lookup returns a plain string, while the other detail lookups return
        /// UserTaskDetail.
        /// </summary>
        Task<string> GetTaskCampaignDetail(string campaignId,string campaignToken, string campaignHash, CancellationToken cancellationToken);
        Task<UserTaskDetail> GetTaskCampaignDetailsByTaskId(string taskId, CancellationToken cancellationToken);
    }
}
