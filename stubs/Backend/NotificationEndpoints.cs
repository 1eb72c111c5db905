// Part of the backend stand-in for the app's REST servers: the message inbox (wf/api/notifications).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>The crew member's messages, newest first, one page at a time, and their read receipts.</summary>
    public static class NotificationEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/notifications/getnotifications", (HttpContext ctx, int? pageSize, int? pageNumber) =>
            {
                var size = Math.Max(1, pageSize ?? 20);
                var page = Math.Max(1, pageNumber ?? 1);
                var all = CrewEndpoints.List(Store.User(ctx), "notifications").OrderByDescending(n => Store.Date(n["TimeStamp"])).ToList();
                return Store.Json(new JsonObject
                {
                    ["Result"] = new JsonArray(all.Skip((page - 1) * size).Take(size).Select(n => n.DeepClone()).ToArray()),
                    ["Count"] = all.Skip((page - 1) * size).Take(size).Count(),
                    ["PageNumber"] = page,
                    ["PageSize"] = size,
                    ["TotalItems"] = all.Count,
                    ["TotalPages"] = (all.Count + size - 1) / size
                });
            });

            app.MapPost("wf/api/notifications/seafarernotification/readreceipt", async (HttpContext ctx) =>
            {
                var request = await Store.Body(ctx);
                var id = Store.Str(request, "NotificationId");
                var message = CrewEndpoints.List(Store.User(ctx), "notifications").FirstOrDefault(n => (string)n["Id"] == id);
                if (message == null)
                {
                    return Store.Json(new JsonObject { ["Results"] = "Notification not found.", ["Success"] = false });
                }
                message["ReadOnTime"] ??= Store.Get(request, "ReadDateTime")?.DeepClone() ?? DateTime.UtcNow;
                return Store.Json(new JsonObject { ["Results"] = id, ["Count"] = 1, ["Success"] = true });
            });
        }
    }
}
