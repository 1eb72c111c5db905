// Part of the backend stand-in for the app's REST servers: terms and data consent (compliance/, consent/).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Each client application has current terms and a current consent text (reference, version,
    /// content); a crew member has confirmed a version of each or not.
    /// </summary>
    public static class ComplianceEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("compliance/api/userconsentrecords/userstatusbyapp", async (HttpContext ctx) =>
            {
                var application = Find(store, Store.Str(await Store.Body(ctx), "ClientApplicationName"), null);
                if (application == null)
                {
                    return Store.NotFound("The client application");
                }
                var user = Store.User(ctx);
                return Store.Json(new JsonObject
                {
                    ["ClientApplicationName"] = (string)application["Name"],
                    ["ClientEmail"] = (string)user["email"],
                    ["HasCurrentUserConsent"] = Confirmed(user, application, "Consent"),
                    ["HasCurrentTermsAndConditions"] = Confirmed(user, application, "Terms")
                });
            });

            app.MapPost("compliance/api/clientapplications/summary", async (HttpContext ctx) =>
            {
                var application = Find(store, Store.Str(await Store.Body(ctx), "Name"), null);
                return application == null ? Store.NotFound("The client application") : Store.Json(new JsonObject
                {
                    ["clientName"] = (string)application["Name"],
                    ["clientVersion"] = (string)application["Version"]
                });
            });

            app.MapPost("compliance/api/termsconditionsrecords/confirmation", Task<IResult> (HttpContext ctx) => Confirmation(ctx, store, "Terms", "TermsConditions"));
            app.MapPost("consent/api/userconsentrecords/confirmation", Task<IResult> (HttpContext ctx) => Confirmation(ctx, store, "Consent", "Consent"));
            app.MapPost("compliance/api/termsconditionsrecords/savepart", Task<IResult> (HttpContext ctx) => Save(ctx, store, "Terms"));
            app.MapPost("consent/api/userconsentrecords/savepart", Task<IResult> (HttpContext ctx) => Save(ctx, store, "Consent"));
        }

        private static JsonObject Find(Store store, string name, string version) =>
            store.Data["clientApplications"].AsArray().Select(a => a.AsObject()).FirstOrDefault(a =>
                string.Equals((string)a["Name"], name, StringComparison.OrdinalIgnoreCase) && (version == null || (string)a["Version"] == version));

        private static bool Confirmed(JsonObject user, JsonObject application, string part) =>
            (string)user[part.ToLowerInvariant() + "Confirmed"]?[(string)application["Name"]] == (string)application[part]["Version"];

        /// <summary>The current text and whether the user confirmed it, e.g. currentConsentVersion / userConsentVersion.</summary>
        private static async Task<IResult> Confirmation(HttpContext ctx, Store store, string part, string name)
        {
            var body = await Store.Body(ctx);
            var application = Find(store, Store.Str(body, "ClientApplicationName"), Store.Str(body, "ClientApplicationVersion"));
            if (application == null)
            {
                return Store.Invalid("ClientApplicationName", "Unknown client application or version.");
            }
            var user = Store.User(ctx);
            var current = application[part];
            var confirmed = (string)user[part.ToLowerInvariant() + "Confirmed"]?[(string)application["Name"]];
            return Store.Json(new JsonObject
            {
                [$"hasConfirmedCurrent{name}"] = confirmed == (string)current["Version"],
                [$"current{name}Reference"] = (string)current["Reference"],
                [$"current{name}Version"] = (string)current["Version"],
                [$"current{name}Content"] = (string)current["Content"],
                [$"user{name}Reference"] = confirmed == (string)current["Version"] ? (string)current["Reference"] : null,
                [$"user{name}Version"] = confirmed
            });
        }

        /// <summary>Records that the user confirmed the current version; the reply is true.</summary>
        private static async Task<IResult> Save(HttpContext ctx, Store store, string part)
        {
            var body = await Store.Body(ctx);
            var application = Find(store, Store.Str(body, "ClientApplicationName"), Store.Str(body, "ClientApplicationVersion"));
            if (application == null)
            {
                return Store.Invalid("ClientApplicationName", "Unknown client application or version.");
            }
            var user = Store.User(ctx);
            var key = part.ToLowerInvariant() + "Confirmed";
            if (user[key] == null)
            {
                user[key] = new JsonObject();
            }
            user[key][(string)application["Name"]] = (string)application[part]["Version"];
            return Store.Json(true);
        }
    }
}
