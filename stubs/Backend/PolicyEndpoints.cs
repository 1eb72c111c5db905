// Part of the backend stand-in for the app's REST servers: the policy-signing site (policysign/) that the app opens in the browser.
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The crew member's policies to sign, found by the Base64 user entity in the link the app
    /// opens: the page lists the policy with its due date and state; posting the access code the
    /// crew member was sent signs it (a wrong code is refused).
    /// </summary>
    public static class PolicyEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("policysign/Login/Index/Crew", (string userEntity) =>
            {
                var policy = Find(store, userEntity);
                return policy == null ? Store.NotFound("The policy") : Page(policy, null);
            });

            app.MapPost("policysign/Login/Index/Crew", async Task<IResult> (HttpContext ctx, string userEntity) =>
            {
                var policy = Find(store, userEntity);
                if (policy == null)
                {
                    return Store.NotFound("The policy");
                }
                var code = (await ctx.Request.ReadFormAsync())["AccessCode"].ToString().Trim();
                if (!string.Equals(code, (string)policy["AccessCode"], StringComparison.OrdinalIgnoreCase))
                {
                    return Page(policy, "The access code is not right.", StatusCodes.Status400BadRequest);
                }
                policy["SignedOn"] ??= DateTime.UtcNow;
                return Page(policy, "Signed.");
            });
        }

        private static JsonObject Find(Store store, string userEntity) =>
            store.Crew.SelectMany(c => CrewEndpoints.List(c, "policies")).FirstOrDefault(p => (string)p["Id"] == Store.Decode(userEntity ?? ""));

        private static IResult Page(JsonObject policy, string note, int status = StatusCodes.Status200OK) => Results.Content(
            $"<html><body><h1>{WebUtility.HtmlEncode((string)policy["Title"])}</h1><p>Due {Store.Date(policy["DueDate"]):dd MMM yyyy}</p>"
            + (policy["SignedOn"] != null ? $"<p>Signed on {Store.Date(policy["SignedOn"]):dd MMM yyyy}</p>"
                : "<form method='post'><input name='AccessCode' placeholder='Access code'/><button>Sign</button></form>")
            + (note == null ? "" : $"<p>{note}</p>") + "</body></html>", "text/html", null, status);
    }
}
