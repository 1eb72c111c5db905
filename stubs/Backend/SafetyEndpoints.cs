// Part of the backend stand-in for the app's REST servers: safety observation reports (wf/api/hazocc, devshared/).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>The crew member's safety reports: add, list (newest first) and cancel.</summary>
    public static class SafetyEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("devshared/api/v1/SharedAPI/GetGlobalSettings", () => Store.Json(store.Data["safetyDropdowns"]));

            app.MapPost("wf/api/hazocc/crewsafetymoment/add", async Task<IResult> (HttpContext ctx) =>
            {
                var report = (await Store.Body(ctx)) as JsonObject;
                if (report == null || string.IsNullOrWhiteSpace(Store.Str(report, "Observations")) || Store.Get(report, "DateOfOccurrence") == null)
                {
                    return Store.Invalid("Observations", "The observation and its date are required.");
                }
                var user = Store.User(ctx);
                var saved = report.DeepClone().AsObject();
                saved["Id"] = Store.NewId();
                saved["Status"] = "Submitted";
                saved["ReportedBy"] = (bool?)report["IsAnonymousSubmission"] == true ? null : (string)user["profile"]["FullName"];
                saved["CreatedOn"] = DateTime.UtcNow;
                ProfileEndpoints.Part(user, "safetyReports", true).AsArray().Add(saved);
                return Store.Json(true);
            });

            app.MapGet("wf/api/hazocc/crewsafetymoment", (HttpContext ctx) =>
            {
                var reports = CrewEndpoints.List(Store.User(ctx), "safetyReports").OrderByDescending(r => Store.Date(r["CreatedOn"])).Select(r => r.DeepClone()).ToArray();
                return Store.Json(new JsonObject { ["Results"] = new JsonArray(reports), ["Count"] = reports.Length, ["Success"] = true });
            });

            app.MapPost("wf/api/hazocc/crewsafetymoment/cancel", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var id = Store.Decode(Store.Str(body, "EncodedId") ?? "");
                var report = CrewEndpoints.List(Store.User(ctx), "safetyReports").FirstOrDefault(r => (string)r["Id"] == id);
                if (report == null)
                {
                    return Store.NotFound("The safety report");
                }
                report["Status"] = "Cancelled";
                report["CancelReason"] = Store.Str(body, "Reason");
                return Store.Json(true);
            });
        }
    }
}
