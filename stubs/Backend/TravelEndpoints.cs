// Part of the backend stand-in for the app's REST servers: travel bookings (wf/api/travel).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The crew member's travel bookings (the app's TravelResponse), their answers and read dates,
    /// and the flight details of those booked through Fly2C (TravelProvider 30).
    /// </summary>
    public static class TravelEndpoints
    {
        public const int Fly2C = 30;

        public static void Map(WebApplication app, Store store)
        {
            // The bookings departing on or after fromDate, the earliest first.
            app.MapGet("wf/api/travel", (HttpContext ctx, DateTime? fromDate) =>
                Store.Json(new JsonArray(Upcoming(Store.User(ctx), fromDate ?? DateTime.MinValue).ToArray())));
            app.MapGet("wf/api/travel/{id}", (HttpContext ctx, string id) =>
            {
                var travel = Find(Store.User(ctx), id);
                return travel == null ? Store.NotFound("The travel booking") : Store.Json(Shaped(Store.User(ctx), travel));
            });

            // Accepts or rejects a booking; a rejection needs its reason.
            app.MapPost("wf/api/travel/acceptreject", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var travel = Find(Store.User(ctx), Store.Str(body, "TravelId"));
                var answer = Store.Str(body, "ResponseStatus");
                var reason = Store.Str(body, "RejectReason");
                if (travel == null)
                {
                    return Store.NotFound("The travel booking");
                }
                if (answer != "Accepted" && answer != "Rejected")
                {
                    return Store.Invalid("ResponseStatus", "The answer must be Accepted or Rejected.");
                }
                if (answer == "Rejected" && string.IsNullOrWhiteSpace(reason))
                {
                    return Store.Invalid("RejectReason", "A reason is required to reject a booking.");
                }
                travel["ResponseStatus"] = answer == "Accepted" ? 10 : 20;
                travel["ResponseStatusDescription"] = answer;
                travel["RejectReason"] = answer == "Rejected" ? reason : null;
                return Store.Json(true);
            });
            app.MapPost("wf/api/travel/readdate", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var travel = Find(Store.User(ctx), Store.Str(body, "TravelId"));
                if (travel == null)
                {
                    return Store.NotFound("The travel booking");
                }
                travel["ReadDate"] = Store.Str(body, "ReadDate");
                return Store.Json(true);
            });

            // The Fly2C flight details of the bookings asked for (the others are left out).
            app.MapPost("wf/api/travel/fly2c", async Task<IResult> (HttpContext ctx) =>
            {
                var ids = (await Store.Body(ctx) as JsonArray)?.Select(i => i?.ToString()).ToList();
                if (ids == null)
                {
                    return Store.Invalid("Tri_Ids", "A list of travel ids is required.");
                }
                return Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "travel")
                    .Where(t => ids.Contains((string)t["TravelId"]) && (int?)t["TravelProvider"] == Fly2C)
                    .Select(t => (JsonNode)new JsonObject
                    {
                        ["TriId"] = (string)t["TravelId"],
                        ["BookingStatus"] = (int?)t["Status"],
                        ["PNR"] = (string)t["BookingReference"],
                        ["From"] = (string)t["From"],
                        ["FromDesc"] = (string)t["Fly2C"]?["FromDesc"],
                        ["To"] = (string)t["To"],
                        ["ToDesc"] = (string)t["Fly2C"]?["ToDesc"],
                        ["DepartureDateTime"] = t["DepartureDate"]?.DeepClone(),
                        ["ArrivalDateTime"] = t["ArrivalDate"]?.DeepClone(),
                        ["FlightDetails"] = (string)t["Fly2C"]?["FlightDetails"],
                        ["FlightDuration"] = (int?)t["Fly2C"]?["FlightDuration"] ?? 0
                    }).ToArray()));
            });
        }

        /// <summary>The bookings departing on or after the date, the earliest first, as the app reads them.</summary>
        public static System.Collections.Generic.IEnumerable<JsonNode> Upcoming(JsonObject user, DateTime from) =>
            CrewEndpoints.List(user, "travel").Where(t => Store.Date(t["DepartureDate"]) >= from.Date)
                .OrderBy(t => Store.Date(t["DepartureDate"])).Select(t => Shaped(user, t));

        private static JsonObject Find(JsonObject user, string id) =>
            CrewEndpoints.List(user, "travel").FirstOrDefault(t => (string)t["TravelId"] == id);

        /// <summary>A copy of a booking carrying its crew member (the app answers a booking with it).</summary>
        private static JsonNode Shaped(JsonObject user, JsonObject travel)
        {
            var copy = travel.DeepClone().AsObject();
            copy["CrewId"] = (string)user["crewId"];
            return copy;
        }
    }
}
