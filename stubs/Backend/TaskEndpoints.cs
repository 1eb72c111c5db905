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
    /// The tasks of the signed-in crew member, in the task list shape (the app's Tasks model), and
    /// one task's detail, read receipt, answers and status. A task is found by its TaskId or its
    /// TaskRecipientId (the app sends the recipient id for read receipts and status changes).
    /// </summary>
    public static class TaskEndpoints
    {
        /// <summary>The task statuses a crew member may set: Open (0) and Completed (10); the others are the office's.</summary>
        public static readonly int[] CrewStatuses = { 0, 10 };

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

            app.MapGet("wf/api/tasks/details/{id}", (HttpContext ctx, string id) => Maybe(Find(Store.User(ctx), id)));
            app.MapGet("wf/api/tasks/campaign/{id}", (HttpContext ctx, string id) =>
                Maybe(Find(Store.User(ctx), id) is JsonObject task && task["CampaignData"] != null ? task : null));

            app.MapPost("wf/api/tasks/{id}/readreceipt", (HttpContext ctx, string id) =>
            {
                var task = Find(Store.User(ctx), id);
                if (task == null)
                {
                    return Store.Json(new JsonObject { ["OperationSuccess"] = false, ["ErrorMessage"] = "The task was not found." });
                }
                task["TaskReadDateUTC"] ??= DateTime.UtcNow.ToString("o");
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["Content"] = (string)task["TaskRecipientId"] });
            });

            app.MapPost("wf/api/tasks/{id}/status/{status}", (HttpContext ctx, string id, int status) =>
            {
                var task = Find(Store.User(ctx), id);
                var error = task == null ? "The task was not found."
                    : !CrewStatuses.Contains(status) ? $"Status {status} can't be set by the crew member." : null;
                if (error == null)
                {
                    task["Status"] = status;
                    task["StatusChangedDateUTC"] = DateTime.UtcNow;
                }
                return Store.Json(new JsonObject { ["OperationSuccess"] = error == null, ["ErrorMessage"] = error });
            });

            // The answers given to a task (a date, a note, accept or reject), oldest first.
            app.MapGet("wf/api/tasks/{id}/information", (HttpContext ctx, string id) =>
            {
                var task = Find(Store.User(ctx), id);
                return task == null ? Store.NotFound("The task") : Store.Json(task["Responses"]?.DeepClone() ?? new JsonArray());
            });
            app.MapPost("wf/api/tasks/information", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var task = Find(Store.User(ctx), Store.Str(body, "TaskId"));
                if (task == null || Store.Str(body, "RecipientId") != (string)task["TaskRecipientId"])
                {
                    return Store.Invalid("TaskId", "The task was not found.");
                }
                var answer = new JsonObject
                {
                    ["Id"] = Store.NewId(),
                    ["TaskId"] = (string)task["TaskId"],
                    ["RecipientId"] = (string)task["TaskRecipientId"],
                    ["Name"] = (string)task["TaskTitle"],
                    ["ContentTypeId"] = (int?)task["ResponseDataTypeId"] ?? 0,
                    ["ContentType"] = (string)task["TaskTypeTitle"],
                    ["Content"] = new JsonObject { ["Text"] = Store.Str(Store.Get(body, "Content"), "Text") },
                    ["CreatedOnUTC"] = DateTime.UtcNow
                };
                if (task["Responses"] is not JsonArray answers)
                {
                    task["Responses"] = answers = new JsonArray();
                }
                answers.Add(answer);
                return Store.Json(JsonValue.Create((string)answer["Id"]));
            });
        }

        /// <summary>The crew member's task with that TaskId or TaskRecipientId.</summary>
        public static JsonObject Find(JsonObject user, string id) =>
            CrewEndpoints.List(user, "tasks").FirstOrDefault(t => id != null && ((string)t["TaskId"] == id || (string)t["TaskRecipientId"] == id));

        private static IResult Maybe(JsonObject task) => task == null ? Store.NotFound("The task") : Store.Json(CrewEndpoints.UserTask(task));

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
