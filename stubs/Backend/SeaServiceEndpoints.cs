// Part of the backend stand-in for the app's REST servers: the crew member's sea service (wf/api/crew).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Sea-service history and its summary, from the crew member's `seaService` records joined to
    /// the seed's `reference.vessels` (name, flag, type, type group, deadweight).
    /// </summary>
    public static class SeaServiceEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/crew/seafarerservicehistorylight", (HttpContext ctx) => Store.Json(new JsonArray(Services(store, Store.User(ctx))
                .OrderByDescending(s => Store.Date(s["StartDate"])).Select(s => (JsonNode)s).ToArray())));

            app.MapGet("wf/api/crew/seafarerservicesummarylight", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var services = Services(store, user).ToList();
                var rank = (string)user["profile"]["RankDescription"];
                return Store.Json(new JsonObject
                {
                    ["CrewId"] = (string)user["crewId"],
                    ["RankId"] = (string)user["profile"]["RankId"],
                    ["RankShortCode"] = (string)user["profile"]["RankId"],
                    ["ExperienceAtCurrentRankInMonths"] = services.Where(s => (string)s["Rank"] == rank).Sum(Months),
                    ["TotalVgroupSeatimeInMonths"] = services.Sum(Months),
                    ["ExperienceHistory"] = new JsonArray(services.GroupBy(s => (string)s["VesselTypeGroupShortCode"])
                        .Select(g => (JsonNode)new JsonObject { ["VesselTypeGroupShortCode"] = g.Key, ["MonthsOnBoard"] = g.Sum(Months) })
                        .OrderByDescending(e => (int)e["MonthsOnBoard"]).ToArray())
                });
            });
        }

        /// <summary>Each service of the crew member with its vessel's details; one still running is Active with its DaysLeft.</summary>
        public static System.Collections.Generic.IEnumerable<JsonObject> Services(Store store, JsonObject user) =>
            CrewEndpoints.List(user, "seaService").Select(s =>
            {
                var vessel = store.Data["reference"]["vessels"].AsArray().FirstOrDefault(v => (string)v["Id"] == (string)s["VesselId"]);
                var start = Store.Date(s["StartDate"]);
                var end = Store.Date(s["EndDate"]);
                var active = start <= DateTime.Now && (end == null || end > DateTime.Now);
                var service = s.DeepClone().AsObject();
                service["VesselName"] = (string)vessel?["Name"];
                service["VesselFlag"] = (string)vessel?["Flag"];
                service["VesselType"] = (string)vessel?["Type"];
                service["VesselTypeGroupShortCode"] = (string)vessel?["TypeGroup"];
                service["VesselDeadweightTonnage"] = (int?)vessel?["DeadweightTonnage"] ?? 0;
                service["Year"] = start?.Year.ToString();
                service["ContractMonths"] = end == null || start == null ? 0 : (int)Math.Round((end.Value - start.Value).TotalDays / 30);
                service["Active"] = active;
                service["DaysLeft"] = active && end != null ? (end.Value - DateTime.Today).Days : 0;
                return service;
            });

        /// <summary>Whole months served (30-day months), to today for a service still running.</summary>
        private static int Months(JsonObject service) =>
            (int)(((Store.Date(service["EndDate"]) ?? DateTime.Today) - (Store.Date(service["StartDate"]) ?? DateTime.Today)).TotalDays / 30);
    }
}
