// Part of the backend stand-in for the app's REST servers: payslips, payment cards and companion cards (wf/api/crew, shipmoney/).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>Payslips (listed, downloaded as PDF, emailed), prepaid cards and their companion cards.</summary>
    public static class PayEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/crew/payslip", (HttpContext ctx) => Store.Json(ProfileEndpoints.Part(Store.User(ctx), "payslips", true)));
            app.MapGet("wf/api/crew/downloadpayslip/{**tail}", (HttpContext ctx, string tail) =>
            {
                var user = Store.User(ctx);
                var slip = Payslip(user, Store.Base64Path(tail, "*")?[0]);
                return slip == null ? Store.NotFound("The payslip")
                    : Store.Pdf((string)slip["ETT_FileName"], (string)slip["ETTDesc"], (string)user["profile"]["FullName"], $"Period ending {(string)slip["EndDate"]}", $"Net {(string)slip["Currency"]} {slip["NetAmount"]}");
            });
            app.MapPost("wf/api/crew/emailpayslip", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var user = Store.User(ctx);
                if (Payslip(user, Store.Str(body, "ETTId") ?? Store.Str(body, "EttId")) == null)
                {
                    return Store.NotFound("The payslip");
                }
                ProfileEndpoints.Part(user, "sentPayslips", true).AsArray().Add(body.DeepClone());
                return Store.Json(true);
            });
            // Each card with the count of its live (not cancelled) companion cards.
            app.MapGet("wf/api/crew/paymentcard", (HttpContext ctx) => Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "paymentCards").Select(p =>
            {
                var card = p.DeepClone();
                var total = CrewEndpoints.List(Store.User(ctx), "companionCards").Count(c => (string)c["CpcId"] == (string)p["Id"] && (bool?)c["IsCancelled"] != true);
                card["TotalCompanionCard"] = total;
                card["HasCompanionCard"] = total > 0;
                return card;
            }).ToArray())));

            app.MapGet("shipmoney/api/CompanionCard/get/max", () => Store.Json((int)store.Data["settings"]["maxCompanionCards"]));
            app.MapGet("shipmoney/api/CompanionCard/get", (HttpContext ctx, string cpcId) => Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "companionCards")
                .Where(c => string.IsNullOrEmpty(cpcId) || (string)c["CpcId"] == cpcId).Select(c => c.DeepClone()).ToArray())));
            app.MapPost("shipmoney/api/CompanionCard/request", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var user = Store.User(ctx);
                var cards = ProfileEndpoints.Part(user, "companionCards", true).AsArray();
                if (string.IsNullOrWhiteSpace(Store.Str(body, "Forename")) || string.IsNullOrWhiteSpace(Store.Str(body, "Surname")))
                {
                    return Failed("Forename", "The companion's name is required.");
                }
                if (cards.Count(c => (bool?)c["IsCancelled"] != true) >= (int)store.Data["settings"]["maxCompanionCards"])
                {
                    return Failed("CcxId", "The most companion cards allowed are already requested.");
                }
                var card = new JsonObject
                {
                    ["CcxId"] = Store.NewId(), ["CrwId"] = (string)user["crewId"], ["CpcId"] = (string)CrewEndpoints.List(user, "paymentCards").FirstOrDefault(p => (string)p["IsActive"] == "true")?["Id"],
                    ["Status"] = "10", ["StatusName"] = "Requested", ["IsCancelled"] = false, ["CreatedOn"] = DateTime.UtcNow
                };
                Copy(card, body);
                cards.Add(card);
                return Store.Json(new JsonObject { ["Results"] = (string)card["CcxId"], ["Count"] = 1, ["Success"] = true });
            });
            app.MapPut("shipmoney/api/CompanionCard/updateDetails", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var card = Card(ctx, Store.Str(body, "CcxId"));
                if (card == null)
                {
                    return Failed("CcxId", "Unknown companion card.");
                }
                Copy(card, body);
                card["UpdatedOn"] = DateTime.UtcNow;
                return Store.Json(new JsonObject { ["Results"] = (string)card["CcxId"], ["Count"] = 1, ["Success"] = true });
            });
            app.MapMethods("shipmoney/api/CompanionCard/userCancel", new[] { "PATCH" }, async Task<IResult> (HttpContext ctx) =>
            {
                var card = Card(ctx, Store.Str(await Store.Body(ctx), "CcxId"));
                if (card == null)
                {
                    return Failed("CcxId", "Unknown companion card.");
                }
                card["IsCancelled"] = true;
                card["Status"] = "90";
                card["StatusName"] = "Cancelled";
                card["UpdatedOn"] = DateTime.UtcNow;
                return Store.Json(new JsonObject { ["Results"] = (string)card["CcxId"], ["Count"] = 1, ["Success"] = true });
            });
        }

        private static JsonObject Payslip(JsonObject user, string id) => CrewEndpoints.List(user, "payslips").FirstOrDefault(p => (string)p["ETTId"] == id);

        private static JsonObject Card(HttpContext ctx, string id) => CrewEndpoints.List(Store.User(ctx), "companionCards").FirstOrDefault(c => (string)c["CcxId"] == id);

        private static void Copy(JsonObject card, JsonNode body)
        {
            // The request's names for the card's printed lines, the others as they are.
            foreach (var (name, field) in new[] { ("Forename", "PrintLine1Forename"), ("Surname", "PrintLine2Surname"), ("MobilePhone", "MobilePhone"),
                ("MobilePhoneCountry", "MobilePhoneCountry"), ("Email", "Email"), ("CompanionCustomerId", "CompanionCustomerId") })
            {
                if (Store.Get(body, name) != null)
                {
                    card[field] = Store.Str(body, name);
                }
            }
        }

        private static IResult Failed(string field, string message) => Store.Json(new JsonObject
        {
            ["Success"] = false,
            ["Count"] = 0,
            ["Error"] = new JsonObject { ["PropertyName"] = field, ["ErrorMessage"] = message }
        });
    }
}
