// Part of the backend stand-in for the app's REST servers: offers, assignments, schedule and events (wf/api/crewing, wf/api/event, wf/api/crew).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Assignment offers (pencilled / "NAN") and their answers, assignment details and documents,
    /// the schedule built from assignments and events, and answers to event invitations.
    /// </summary>
    public static class CrewingEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            var reference = store.Data["reference"];

            app.MapPost("wf/api/crewing/pencilledassignments", async Task<IResult> (HttpContext ctx) =>
            {
                var status = Store.Str(await Store.Body(ctx), "status");
                return Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "pencilledAssignments")
                    .Where(p => string.IsNullOrEmpty(status) || string.Equals((string)p["ResponseTypeDescription"], status, StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.DeepClone()).ToArray()));
            });
            app.MapGet("wf/api/crewing/pencilledassignmentrejectreason", () => Store.Json(reference["pencilledRejectReasons"]));
            app.MapPost("wf/api/crewing/GetNationalities", () => Store.Json(reference["nationalities"]));
            app.MapPost("wf/api/crewing/pencilledassignment/{id}/{answer:regex(^(accept|reject|readbyseafarer)$)}", async Task<IResult> (HttpContext ctx, string id, string answer) =>
            {
                var body = await Store.Body(ctx);
                var offer = CrewEndpoints.List(Store.User(ctx), "pencilledAssignments").FirstOrDefault(p => (string)p["CrewAssignmentId"] == id);
                if (offer == null)
                {
                    return Store.NotFound("The assignment offer");
                }
                var state = (string)offer["ResponseTypeDescription"];
                if (state == "Accept" || state == "Reject")
                {
                    return Store.Invalid("id", $"The offer was already answered ({state.ToLowerInvariant()}).");
                }
                if (answer == "reject")
                {
                    var reason = reference["pencilledRejectReasons"].AsArray().FirstOrDefault(r => (string)r["Id"] == Store.Str(body, "rejectReason"));
                    if (reason == null)
                    {
                        return Store.Invalid("rejectReason", "A reject reason is required.");
                    }
                    offer["RejectReasonId"] = (string)reason["Id"];
                    offer["RejectReason"] = (string)reason["Name"];
                }
                offer["ResponseTypeDescription"] = answer == "accept" ? "Accept" : answer == "reject" ? "Reject" : "ReadBySeafarer";
                offer["RejectReasonNote"] = answer == "reject" ? Store.Str(body, "note") : null;
                offer["ResponseNote"] = Store.Str(body, "note");
                offer["ResponseDateUtc"] = DateTime.UtcNow;
                var reply = offer.DeepClone().AsObject();
                reply["Id"] = (string)offer["CrewAssignmentId"];
                return Store.Json(reply);
            });
            app.MapGet("wf/api/crew/nandetail/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                var offer = CrewEndpoints.List(Store.User(ctx), "pencilledAssignments").FirstOrDefault(p => (string)p["AssignmentId"] == id || (string)p["CrewAssignmentId"] == id);
                return offer == null ? Store.NotFound("The assignment offer") : Store.Json(offer);
            });
            app.MapGet("wf/api/crew/assignment/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                var assignment = CrewEndpoints.List(Store.User(ctx), "assignments").FirstOrDefault(a => (string)a["Id"] == id);
                return assignment == null ? Store.NotFound("The assignment") : Store.Json(assignment);
            });
            // The gangway (mobilisation runway) status of an assignment: 1 none, 2 to complete, 3 complete.
            app.MapGet("wf/api/crew/mobilisationrunway/status/{setId}", (HttpContext ctx, string setId) =>
            {
                var assignment = CrewEndpoints.List(Store.User(ctx), "assignments").FirstOrDefault(a => (string)a["SetId"] == setId);
                return assignment == null ? Store.NotFound("The assignment") : Store.Json(JsonValue.Create(((int?)assignment["RunwayStatus"] ?? 1).ToString()));
            });
            // The briefings given for an assignment (the set id comes Base64-encoded).
            app.MapGet("wf/api/crew/GetBriefing/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                var assignment = CrewEndpoints.List(Store.User(ctx), "assignments").FirstOrDefault(a => (string)a["SetId"] == id);
                return assignment == null ? Store.NotFound("The assignment") : Store.Json(assignment["Briefings"]?.DeepClone() ?? new JsonArray());
            });
            app.MapGet("wf/api/crew/contractdocument/{**tail}", (HttpContext ctx, string tail) =>
            {
                var name = Store.Base64Path(tail, "*")?[0];
                var user = Store.User(ctx);
                var assignment = CrewEndpoints.List(user, "assignments").FirstOrDefault(a =>
                    (a["ContractList"] as JsonArray)?.Any(c => (string)c["ETT_FILENAME"] == name) == true);
                return assignment == null ? Store.NotFound("The contract document")
                    : Store.Pdf(name, name, $"{(string)user["profile"]["FullName"]} - {(string)assignment["RankDescription"]}", $"Vessel: {(string)assignment["VesselName"]}", $"From {(string)assignment["StartDate"]} to {(string)assignment["EndDate"]}");
            });

            // The schedule: assignments (service), then events, in date order.
            app.MapGet("wf/api/crew/schedulelist", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var services = CrewEndpoints.List(user, "assignments").Select(a => new JsonObject
                {
                    ["Id"] = (string)a["Id"], ["Type"] = "Service", ["Title"] = (string)a["VesselName"], ["Description"] = (string)a["RankDescription"],
                    ["Start"] = a["StartDate"]?.DeepClone(), ["End"] = a["EndDate"]?.DeepClone(), ["Status"] = (string)a["ResponseStatus"]
                });
                var events = CrewEndpoints.List(user, "events").Select(e => new JsonObject
                {
                    ["Id"] = (string)e["EventRequestId"], ["Type"] = "Event", ["Title"] = (string)e["Title"], ["Description"] = (string)e["Description"],
                    ["Start"] = e["Start"]?.DeepClone(), ["End"] = e["End"]?.DeepClone(), ["Status"] = (string)e["Status"]
                });
                return Store.Json(new JsonArray(services.Concat(events).OrderBy(x => Store.Date(x["Start"])).Select(x => (JsonNode)x).ToArray()));
            });
            app.MapGet("wf/api/event/calendar/list", (HttpContext ctx) => Store.Json(ProfileEndpoints.Part(Store.User(ctx), "events", true)));
            app.MapGet("wf/api/event/calendar", (HttpContext ctx, string encodedEventId) =>
            {
                var evt = Event(ctx, Store.Decode(encodedEventId ?? ""));
                return evt == null ? Store.NotFound("The event") : Store.Json(evt);
            });
            app.MapGet("wf/api/event/rejectreason", () => Store.Json(reference["eventRejectReasons"]));
            app.MapPost("wf/api/event/request/{answer:regex(^(readreceipt|accepted|rejected)$)}", async Task<IResult> (HttpContext ctx, string answer) =>
            {
                var body = await Store.Body(ctx);
                var evt = Event(ctx, Store.Str(body, "EventRequestId"));
                if (evt == null)
                {
                    return Store.NotFound("The event");
                }
                if (answer == "readreceipt")
                {
                    evt["ReadOn"] ??= DateTime.UtcNow;
                    return Store.Json(true);
                }
                if (answer == "rejected")
                {
                    var reason = reference["eventRejectReasons"].AsArray().FirstOrDefault(r => (string)r["Id"] == Store.Str(body, "RejectReasonId"));
                    if (reason == null)
                    {
                        return Store.Invalid("RejectReasonId", "A reject reason is required.");
                    }
                    evt["RejectReason"] = (string)reason["Description"];
                    evt["RejectResponse"] = Store.Str(body, "RejectResponse");
                }
                evt["Status"] = answer == "accepted" ? "Accepted" : "Rejected";
                evt["SessionId"] = Store.Str(body, "SessionId");
                return Store.Json(true);
            });
        }

        private static JsonObject Event(HttpContext ctx, string id) =>
            CrewEndpoints.List(Store.User(ctx), "events").FirstOrDefault(e => (string)e["EventRequestId"] == id);
    }
}
