// Part of the backend stand-in for the app's REST servers: the crew member's tasks (wf/api/tasks).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The tasks of the signed-in crew member, in the task list shape (the app's Tasks model).
    /// </summary>
    public static class TaskEndpoints
    {
        private static readonly string[] Statuses = { "Open", "Completed", "Cancelled", "AwaitingRelease", "AwaitingApproval", "Unassigned", "Deleted" };
        private static readonly string[] DataTypes = { "SystemUrlLink", "Information", "ContactDetails", "Appointment", "Document", "HelloSignContract", "AcceptReject" };

        public static void Map(WebApplication app, Store store)
        {
            // The tasks whose status is in statusFilter and that carry additional data of a type in
            // additionalDataFilter (a filter left out matches all); the calendar asks for open appointments.
            app.MapPost("wf/api/tasks/filter", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                string[] Filter(string name) => (Store.Get(body, name) as JsonArray)?.Select(n => n?.ToString()).ToArray();
                var statuses = Filter("statusFilter");
                var types = Filter("additionalDataFilter");
                var tasks = CrewEndpoints.List(Store.User(ctx), "tasks").Select(ToTasks)
                    .Where(t => statuses == null || statuses.Contains((string)t["StatusDescription"], StringComparer.OrdinalIgnoreCase))
                    .Where(t => types == null || t["AdditionalData"].AsArray().Any(d => types.Contains((string)d["TypeDescription"], StringComparer.OrdinalIgnoreCase)));
                return Store.Json(new JsonArray(tasks.Select(t => (JsonNode)t).ToArray()));
            });
        }

        /// <summary>A stored task (kept as the task details the home page reads) in the task list shape.</summary>
        public static JsonObject ToTasks(JsonObject task)
        {
            var status = (int?)task["Status"] ?? 0;
            var responseType = (int?)task["ResponseDataTypeId"];
            return new JsonObject
            {
                ["Id"] = (string)task["TaskId"],
                ["RecipientId"] = (string)task["TaskRecipientId"],
                ["TaskType"] = (int?)task["TaskTypeId"] ?? 0,
                ["TaskTypeDescription"] = (string)task["TaskTypeTitle"],
                ["Title"] = (string)task["TaskTitle"],
                ["TaskDescription"] = (string)task["TaskDescription"],
                ["Priority"] = (int?)task["Priority"] ?? 0,
                ["DueDateUTC"] = (string)task["DueDateUtc"],
                ["Status"] = status,
                ["StatusDescription"] = Statuses[status / 10],
                ["HasBeenRead"] = task["TaskReadDateUTC"] != null,
                ["TaskReadDateUTC"] = (string)task["TaskReadDateUTC"],
                ["CanTaskBeMarkedAsCompletedByUser"] = (bool?)task["CanTaskBeMarkedAsCompletedByUser"] ?? false,
                ["OutcomeType"] = (int?)task["OutcomeType"] ?? 0,
                ["VesselName"] = (string)task["VesselName"],
                ["ResponseDataTypeId"] = responseType,
                ["ResponseDataTypeName"] = responseType == null ? null : DataTypes[(int)responseType / 10],
                ["AdditionalData"] = new JsonArray(CrewEndpoints.List(task, "AdditionalData").Select(d => (JsonNode)new JsonObject
                {
                    ["Type"] = (int?)d["DataTypeId"],
                    ["TypeDescription"] = DataTypes[((int?)d["DataTypeId"] ?? 0) / 10],
                    ["Value"] = d["Content"]?.DeepClone()
                }).ToArray())
            };
        }
    }
}
