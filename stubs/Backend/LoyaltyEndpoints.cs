// Part of the backend stand-in for the app's REST servers: the loyalty programme's terms acceptances (vloyalty/api/TermsAndConditions).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The crew member's acceptances of the loyalty terms: the latest one for a company (null when
    /// there is none), and a new one recorded with the version it accepts (which enrols a new member).
    /// </summary>
    public static class LoyaltyEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("vloyalty/api/TermsAndConditions", (HttpContext ctx, string crewId, string company) =>
            {
                var user = Store.User(ctx);
                return crewId != (string)user["crewId"]
                    ? Store.Forbidden()
                    : Store.Json(CrewEndpoints.List(user, "vloyaltyTerms").LastOrDefault(t => (string)t["Company"] == company)?.DeepClone());
            });

            app.MapPost("vloyalty/api/TermsAndConditions", async Task<IResult> (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var body = await Store.Body(ctx) as JsonObject;
                if (Store.Str(body, "CrewId") != (string)user["crewId"])
                {
                    return Store.Forbidden();
                }
                if (string.IsNullOrWhiteSpace(Store.Str(body, "TermsAcceptedVersion")))
                {
                    return Store.Invalid("TermsAcceptedVersion", "The accepted version is required.");
                }
                var accepted = body.DeepClone().AsObject();
                accepted["TermsAcceptedDate"] = DateTime.UtcNow;
                ProfileEndpoints.Part(user, "vloyaltyTerms", true).AsArray().Add(accepted);
                user["vloyalty"] ??= new JsonObject { ["RegistrationStatus"] = "Registered", ["RegistrationDate"] = DateTime.UtcNow, ["PointsTotal"] = 0 };
                return Store.Json(accepted.DeepClone());
            });
        }
    }
}
