using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Tasks of the crew member (documents to upload, appointments, campaigns...) from the web
    /// framework API under api/tasks. SecurityException and WebException reach the caller; any
    /// other failure gives null (false for the read receipt's result).
    /// </summary>
    public class TaskService : ITaskService
    {
        private readonly ISecurityService _securityService;

        public TaskService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        private Dictionary<string, string> Token => new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } };

        public async Task<List<Tasks>> GetListOfTasks(CancellationToken ct, GetTasksRequest Params)
        {
            return await Call(() => RestServiceCall<List<Tasks>>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks", Params, ct, null, Token));
        }

        public async Task<TaskStatusUpdateResponse> UpdateTaskStatus(CancellationToken ct, string id, int status)
        {
            return await Call(() => RestServiceCall<TaskStatusUpdateResponse>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/{id}/status/{status}", null, ct, null, Token));
        }

        public async Task<List<Tasks>> GetFilterListOfTasks(CancellationToken ct, GetTasksRequest Params)
        {
            return await Call(() => RestServiceCall<List<Tasks>>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/filter", Params, ct, null, Token));
        }

        public async Task<string> PostInformation(CancellationToken ct, AppointmentResponse Params)
        {
            return await Call(() => RestServiceCall<string>.PostFetchString($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/information", Params, ct, null, Token, true));
        }

        public async Task<List<AppointmentResponse>> GetInformation(CancellationToken ct, string TaskId)
        {
            return await Call(() => RestServiceCall<AppointmentResponse>.GetList($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/{TaskId}/information", ct, null, Token));
        }

        public async Task<GenericResponse> AddReadReceipt(string taskId, CancellationToken ct)
        {
            return await Call(() => RestServiceCall<GenericResponse>.PostFetchObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/{taskId}/readreceipt", null, ct, null, Token));
        }

        public async Task<List<Tasks>> GetListOfTasksByType(CancellationToken ct, string tasktype)
        {
            return await Call(() => RestServiceCall<Tasks>.GetList($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/type/{tasktype}", ct, null, Token));
        }

        public async Task<UserTaskGroup> GetTaskDetailByGroupTypeAndId(TaskGroupType groupType, string groupId, CancellationToken cancellationToken)
        {
            return await Call(() => RestServiceCall<UserTaskGroup>.GetObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/details/group/{(int)groupType}/{groupId}", cancellationToken, null, Token));
        }

        /// <summary>
        /// cached is accepted like the other summary calls; the list is always fetched.
        /// </summary>
        public async Task<Result<List<UserTaskDetail>>> GetTaskCampaignDetails(bool cached, CancellationToken cancellationToken)
        {
            return await Call(() => RestServiceCall<Result<List<UserTaskDetail>>>.GetObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/campaign", cancellationToken, null, Token));
        }

        public async Task<UserTaskDetail> GetTaskDetailsById(string taskId, CancellationToken cancellationToken)
        {
            return await Call(() => RestServiceCall<UserTaskDetail>.GetObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/details/{taskId}", cancellationToken, null, Token));
        }

        /// <summary>
        /// The campaign's CMS story, as JSON text.
        /// </summary>
        public async Task<string> GetTaskCampaignDetail(string campaignId, string campaignToken, string campaignHash, CancellationToken cancellationToken)
        {
            return await Call(() => RestServiceCall<string>.GetString($"{ApiUriConstants.CmsBaseUri}v2/cdn/stories/{campaignId}?token={campaignToken}&cv={campaignHash}", cancellationToken, null, Token));
        }

        public async Task<UserTaskDetail> GetTaskCampaignDetailsByTaskId(string taskId, CancellationToken cancellationToken)
        {
            return await Call(() => RestServiceCall<UserTaskDetail>.GetObject($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/campaign/{taskId}", cancellationToken, null, Token));
        }

        private static async Task<T> Call<T>(Func<Task<T>> request)
        {
            try
            {
                return await request();
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
