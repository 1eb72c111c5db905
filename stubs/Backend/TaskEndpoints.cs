// Part of the backend stand-in for the app's REST servers: one task's detail, read receipt, answers and status (wf/api/tasks).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The crew member's tasks as the detail pages use them. A task is found by its TaskId or its
    /// TaskRecipientId (the app sends the recipient id for read receipts and status changes).
    /// </summary>
    public static class TaskEndpoints
    {
        /// <summary>The task statuses a crew member may set: Open (0) and Completed (10); the others are the office's.</summary>
        public static readonly int[] CrewStatuses = { 0, 10 };

        public static void Map(WebApplication app, Store store)
        {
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
                task["TaskReadDateUTC"] ??= DateTime.UtcNow;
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

        /// <summary>
        /// A copy of a task as the app reads it: each additional data's Content (an object in the
        /// seed) becomes the JSON text the app parses.
        /// </summary>
        public static JsonNode Shaped(JsonObject task)
        {
            var copy = task.DeepClone().AsObject();
            foreach (var data in (copy["AdditionalData"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                if (data["Content"] is JsonObject content)
                {
                    data["Content"] = content.ToJsonString();
                }
            }
            return copy;
        }

        private static IResult Maybe(JsonObject task) => task == null ? Store.NotFound("The task") : Store.Json(Shaped(task));
    }
}
