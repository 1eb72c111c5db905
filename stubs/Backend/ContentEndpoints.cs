// Part of the backend stand-in for the app's REST servers: content, CMS stories and languages (wf/api/content, wf/api/language, cms/).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Global settings, the drawer configuration of the user's company, the CMS stories (served
    /// under cms/v2/cdn/stories/{id} with the public CMS token) and the language dictionaries.
    /// </summary>
    public static class ContentEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/content/globalsettings", () => Store.Json(store.Data["globalSettings"]));

            app.MapGet("wf/api/content/config/menu", (HttpContext ctx) =>
            {
                var company = Company(store, Store.User(ctx));
                return Store.Json(company?["menu"] ?? new JsonObject { ["ShowExpenseManager"] = false, ["ShowSafetyMoment"] = false, ["ShowVLoyalty"] = false, ["MenuItems"] = new JsonArray() });
            });

            app.MapGet("wf/api/content/mobilefaqs", () => Store.Json(new JsonObject { ["Faqs"] = store.Data["faqs"].DeepClone() }));
            app.MapGet("wf/api/crew/coreandmobilisationinfo", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var team = Company(store, user)?["team"]?.DeepClone().AsObject();
                if (team == null)
                {
                    return Store.NotFound("The crew support team");
                }
                team["CoreEntities"]["CrewId"] = (string)user["crewId"];
                return Store.Json(team);
            });
            app.MapGet("wf/api/content/runwaybaseuri", () => Store.Json(store.Data["runway"]));

            // Guidance panels point at a CMS story (CmsId, Token, CdnHash) the app then loads.
            app.MapGet("wf/api/content/guidance/app", (string pageName) => Guidance(store, "app", pageName));
            app.MapGet("wf/api/content/guidance/document", (string documentId) => Guidance(store, "document", documentId));

            app.MapGet("wf/api/content/cmsmenu", (HttpContext ctx) => Store.Json(Company(store, Store.User(ctx))?["menu"]?["MenuItems"] ?? new JsonArray()));
            app.MapGet("wf/api/content/cmscontent", (HttpContext ctx, int? pageSize, int? pageNumber, string menuId) =>
            {
                var items = store.Data["cmsContent"].AsArray().Where(c => menuId == null || (string)c["MenuId"] == menuId).ToList();
                var size = Math.Max(1, pageSize ?? 20);
                var page = Math.Max(1, pageNumber ?? 1);
                var shown = items.Skip((page - 1) * size).Take(size).Select(c => c.DeepClone()).ToArray();
                return Store.Json(new JsonObject
                {
                    ["Result"] = new JsonArray(shown),
                    ["Count"] = shown.Length,
                    ["PageNumber"] = page,
                    ["PageSize"] = size,
                    ["TotalItems"] = items.Count,
                    ["TotalPages"] = (items.Count + size - 1) / size
                });
            });
            app.MapGet("wf/api/content/cmscontent/item", (string encodedId) =>
            {
                var id = Store.Decode(encodedId ?? "");
                var item = store.Data["cmsContent"].AsArray().FirstOrDefault(c => (string)c["Id"] == id);
                return item == null ? Store.NotFound("The content item") : Store.Json(item);
            });
            app.MapGet("wf/api/content/mobileappmessage", (HttpContext ctx) =>
            {
                var messages = CrewEndpoints.List(Store.User(ctx), "notifications").ToList();
                return Store.Json(new JsonObject { ["Messages"] = new JsonArray(messages.Select(m => m.DeepClone()).ToArray()), ["UnreadCount"] = messages.Count(m => m["ReadOnTime"] == null) });
            });
            app.MapGet("wf/api/content/termsandconditions", (string applicationKey, string company) =>
            {
                var terms = store.Data["termsAndConditions"].AsArray().FirstOrDefault(t => (string)t["ApplicationKey"] == applicationKey
                    && (string.IsNullOrEmpty(company) || (string)t["Company"] == company || (string)t["Company"] == null));
                return terms == null ? Store.NotFound("The terms and conditions") : Store.Json(terms);
            });

            app.MapGet("cms/v2/cdn/stories/{id}", (string id, string token, string cv) =>
            {
                var cms = store.Data["cms"];
                if (token != (string)cms["token"])
                {
                    return Results.Json(new { error = "Unauthorized" }, statusCode: StatusCodes.Status401Unauthorized);
                }
                var story = cms["stories"][id];
                if (story == null)
                {
                    return Store.NotFound("The story");
                }
                var reply = story.DeepClone().AsObject();
                reply["id"] = long.Parse(id);
                return Store.Json(new JsonObject { ["story"] = reply, ["cv"] = cv ?? (string)cms["cv"] });
            });

            app.MapGet("wf/api/language/template/list/selector/VCrewConnect/{lang}/{variation?}", (string lang, string variation) =>
            {
                var language = Language(store, lang, variation);
                if (language == null)
                {
                    return Store.NotFound("The language");
                }
                return Store.Json(new JsonArray(Languages(store).Select(other =>
                {
                    var key = "Language_" + (string)other["Id"];
                    var entry = Entry(language, key, (string)language["Strings"][key] ?? (string)other["Name"]);
                    entry["Key"] = (string)other["Name"];
                    entry["IsLanguageSelector"] = true;
                    entry["PrimaryLanguage"] = (string)other["Id"];
                    entry["PrimaryVariation"] = (string)other["Variation"];
                    return (JsonNode)entry;
                }).ToArray()));
            });

            app.MapGet("wf/api/language/template/list/data/VCrewConnect/{lang}/{variation?}", (string lang, string variation) =>
            {
                var language = Language(store, lang, variation);
                if (language == null)
                {
                    return Store.NotFound("The language");
                }
                var keys = Languages(store).SelectMany(l => l["Strings"].AsObject().Select(p => p.Key)).Distinct();
                return Store.Json(new JsonArray(keys.Select(key => (JsonNode)Entry(language, key, (string)language["Strings"][key])).ToArray()));
            });

            app.MapGet("wf/api/language/token/VCrewConnect/{lang}/{variation?}", (string lang, string variation) =>
            {
                var language = Language(store, lang, variation);
                return language == null ? Store.NotFound("The language") : Store.Json(new JsonObject
                {
                    ["Language"] = (string)language["Id"],
                    ["LanguageVariation"] = (string)language["Variation"],
                    // Changes whenever the dictionary changes, so the app knows to download it again.
                    ["LanguageToken"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(language["Strings"].ToJsonString()))).Substring(0, 16)
                });
            });
        }

        /// <summary>The company record (branding, drawer menu, loyalty) of a crew member.</summary>
        public static JsonNode Company(Store store, JsonObject user) =>
            (string)user["company"] == null ? null : store.Data["companies"][(string)user["company"]];

        private static IResult Guidance(Store store, string kind, string key)
        {
            var guidance = key == null ? null : store.Data["guidance"][kind][key];
            return guidance == null ? Store.NotFound("The guidance") : Store.Json(guidance);
        }

        private static JsonArray Languages(Store store) => store.Data["languages"].AsArray();

        private static JsonNode Language(Store store, string id, string variation) =>
            Languages(store).FirstOrDefault(l => string.Equals((string)l["Id"], id, StringComparison.OrdinalIgnoreCase)
                && (variation == null || string.Equals((string)l["Variation"], variation, StringComparison.OrdinalIgnoreCase)));

        /// <summary>
        /// One dictionary entry: the template key (in lower case, as the app looks keys up) and,
        /// when translated, its value in the language.
        /// </summary>
        private static JsonObject Entry(JsonNode language, string key, string value) => new JsonObject
        {
            ["Id"] = "tpl-" + key,
            ["Key"] = key.ToLowerInvariant(),
            ["Application"] = "VCrewConnect",
            ["ApplicationName"] = "VCrewConnect",
            ["IsLanguageSelector"] = false,
            ["PrimaryLanguage"] = (string)language["Id"],
            ["PrimaryVariation"] = (string)language["Variation"],
            ["Data"] = value == null ? null : new JsonObject
            {
                ["Id"] = (string)language["Id"] + "-" + key,
                ["LanguageId"] = (string)language["Id"],
                ["LanguageTemplateId"] = "tpl-" + key,
                ["Variation"] = (string)language["Variation"],
                ["Value"] = value,
                ["IsDefault"] = (string)language["Id"] == "en"
            }
        };
    }
}
