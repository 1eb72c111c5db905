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
                var assignment = CrewEndpoints.List(Store.User(ctx), "assignments").FirstOrDefault(a => (string)a["Id"] == id || (string)a["SetId"] == id);
                return assignment == null ? Store.NotFound("The assignment") : Store.Json(assignment);
            });
            // The gangway (mobilisation runway) status of an assignment: 1 none, 2 to complete, 3 complete.
            app.MapGet("wf/api/crew/mobilisationrunway/status/{setId}", (HttpContext ctx, string setId) =>
            {
                var assignment = CrewEndpoints.Assignment(Store.User(ctx), setId);
                return assignment == null ? Store.NotFound("The assignment") : Store.Json(JsonValue.Create(((int?)assignment["RunwayStatus"] ?? 1).ToString()));
            });
            // The briefings given for an assignment (the set id comes Base64-encoded).
            app.MapGet("wf/api/crew/GetBriefing/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                var assignment = CrewEndpoints.Assignment(Store.User(ctx), id);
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

            // The schedule: services (ScheduleType 0; an assignment under way, SAS_ID 1, is placed
            // at its sign-off) and travel booked outside Fly2C (ScheduleType 1), in date order. The
            // app adds the calendar events and the Fly2C flights itself.
            app.MapGet("wf/api/crew/schedulelist", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var current = (string)CrewEndpoints.Current(user)?["Id"];
                var services = CrewEndpoints.List(user, "assignments").Select(a => new JsonObject
                {
                    ["Id"] = (string)a["SetId"], ["ScheduleType"] = 0, ["SAS_ID"] = (string)a["Id"] == current ? 1 : 2,
                    ["Title"] = (string)a["VesselName"], ["Description"] = (string)a["RankDescription"],
                    ["StartDate"] = a["StartDate"]?.DeepClone(), ["EndDate"] = a["EndDate"]?.DeepClone(),
                    ["StartLocation"] = (string)a["EmbarkationPortName"], ["EndLocation"] = (string)a["DisembarkationPortName"]
                });
                var travel = CrewEndpoints.List(user, "travel").Where(t => (int?)t["TravelProvider"] != TravelEndpoints.Fly2C).Select(t => new JsonObject
                {
                    ["Id"] = (string)t["TravelId"], ["ScheduleType"] = 1, ["Title"] = "Travel",
                    ["Description"] = (string)CrewEndpoints.List(t, "TravelSegments").FirstOrDefault(s => (int?)s["Type"] == 10)?["Details"],
                    ["StartDate"] = t["DepartureDate"]?.DeepClone(), ["EndDate"] = t["ArrivalDate"]?.DeepClone(),
                    ["StartLocation"] = (string)t["From"], ["EndLocation"] = (string)t["To"]
                });
                return Store.Json(new JsonArray(services.Concat(travel).OrderBy(x => Store.Date(x["StartDate"])).Select(x => (JsonNode)x).ToArray()));
            });

            // Events and trainings the crew member is invited to, each with their request
            // (Response "Respond" until answered) and sessions.
            app.MapGet("wf/api/event/calendar/list", (HttpContext ctx) => Store.Json(ProfileEndpoints.Part(Store.User(ctx), "events", true)));
            app.MapGet("wf/api/event/calendar", (HttpContext ctx, string encodedEventId) =>
            {
                var id = Store.Decode(encodedEventId ?? "");
                var evt = CrewEndpoints.List(Store.User(ctx), "events").FirstOrDefault(e => (string)e["Id"] == id);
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
                var request = evt["Request"];
                if (answer == "readreceipt")
                {
                    request["ReadDateTime"] ??= DateTime.UtcNow;
                    return Store.Json(true);
                }
                if ((string)request["Response"] != "Respond")
                {
                    return Store.Invalid("EventRequestId", "The invitation was already answered.");
                }
                if (answer == "accepted")
                {
                    var session = CrewEndpoints.List(evt, "Sessions").FirstOrDefault(x => (string)x["Id"] == Store.Str(body, "SessionId"));
                    if (session == null)
                    {
                        return Store.Invalid("SessionId", "A session of the event is required.");
                    }
                    request["SessionId"] = (string)session["Id"];
                }
                else
                {
                    var reason = reference["eventRejectReasons"].AsArray().FirstOrDefault(r => (string)r["Id"] == Store.Str(body, "RejectReasonId"));
                    if (reason == null)
                    {
                        return Store.Invalid("RejectReasonId", "A reject reason is required.");
                    }
                    request["RejectReasonId"] = (string)reason["Id"];
                    request["RejectResponse"] = Store.Str(body, "RejectResponse");
                }
                request["Response"] = answer == "accepted" ? "Accepted" : "Rejected";
                request["BookingStatus"] = answer == "accepted" ? 1 : 2;
                request["BookingActionDateTime"] = DateTime.UtcNow;
                return Store.Json(true);
            });
        }

        /// <summary>The event whose invitation (request) has the id.</summary>
        private static JsonObject Event(HttpContext ctx, string id) =>
            CrewEndpoints.List(Store.User(ctx), "events").FirstOrDefault(e => (string)e["Request"]?["Id"] == id);
    }
}
