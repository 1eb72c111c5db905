// Part of the backend stand-in for the app's REST servers: safety observation reports (wf/api/hazocc, devshared/).
using System;
using System.Collections.Generic;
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

            // A report is kept in the shape the app lists and opens (SafetyIncident): its status,
            // where it was seen, the rules it names; its photos (a PDF) go to the crew member's files.
            app.MapPost("wf/api/hazocc/crewsafetymoment/add", async Task<IResult> (HttpContext ctx) =>
            {
                var report = (await Store.Body(ctx)) as JsonObject;
                if (report == null || string.IsNullOrWhiteSpace(Store.Str(report, "Observations")) || Store.Date(Store.Get(report, "DateOfOccurrence")) == null)
                {
                    return Store.Invalid("Observations", "The observation and its date are required.");
                }
                var user = Store.User(ctx);
                var reference = store.Data["reference"];
                var place = Store.Get(report, "Place");
                var location = reference["locations"].AsArray().FirstOrDefault(l => l["LocationType"]?.ToString() == Store.Str(place, "LocationType") && (string)l["VesselId"] == Store.Str(place, "VesselId"));
                var ruleIds = (Store.Get(report, "RuleIds") as JsonArray)?.Select(r => r?.ToString()).ToList() ?? new List<string>();
                var saved = report.DeepClone().AsObject();
                saved.Remove("Attachment");
                saved["Id"] = Store.NewId();
                saved["IncidentDate"] = Store.Date(Store.Get(report, "DateOfOccurrence"))?.ToUniversalTime();
                saved["Observation"] = Store.Str(report, "Observations");
                saved["VesselName"] = Store.Str(place, "VesselId") == null ? null : (string)location?["Description"];
                saved["Site"] = Store.Str(place, "VesselId") == null ? (string)location?["Description"] : null;
                saved["Source"] = (string)location?["LocationTypeDescription"];
                saved["Status"] = new JsonObject { ["Id"] = "1", ["Name"] = "Original report" };
                saved["StatusDescription"] = "Original report";
                saved["StatusColor"] = "#2164A3";
                saved["Rules"] = new JsonArray(reference["safetyRules"].AsArray().Where(r => ruleIds.Contains((string)r["Id"])).Select(r => r.DeepClone()).ToArray());
                var attachment = Store.Get(report, "Attachment");
                if (!string.IsNullOrEmpty(Store.Str(attachment, "Base64FileContent")))
                {
                    var fileId = DocumentEndpoints.AddFile(user, Store.Str(attachment, "FileName"), "application/pdf", Convert.FromBase64String(Store.Str(attachment, "Base64FileContent")));
                    saved["Attachment"] = new JsonObject { ["Id"] = fileId, ["Filename"] = Store.Str(attachment, "FileName") };
                }
                saved["ReportedBy"] = (bool?)Store.Get(report, "IsAnonymousSubmission") == true ? null : (string)user["profile"]["FullName"];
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
                report["Status"] = new JsonObject { ["Id"] = "5", ["Name"] = "Cancelled" };
                report["StatusDescription"] = "Cancelled";
                report["StatusColor"] = "#9E9E9E";
                report["CancelReason"] = Store.Str(body, "Reason");
                return Store.Json(true);
            });
        }
    }
}
