// Part of the backend stand-in for the app's REST servers: the crew member's own data (wf/api/crew, wf/api/tasks, vloyalty/).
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
    /// The signed-in crew member's profile, assignments, tasks and documents, with the summaries
    /// the home page shows computed from them.
    /// </summary>
    public static class CrewEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/crew/seafarerbio", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var profile = user["profile"];
                var current = Current(user);
                var next = Next(user);
                return Store.Json(new JsonObject
                {
                    ["CRW_ID"] = (string)user["crewId"],
                    ["CRW_ForeName"] = (string)profile["FirstName"],
                    ["CRW_SurName"] = (string)profile["LastName"],
                    ["PCN"] = (string)user["pcn"],
                    ["STS_Desc"] = current != null ? "Onboard" : "On Leave",
                    ["STS_FriendlyName"] = current != null ? "ONBOARD" : "On leave",
                    ["STS_Onboard"] = current != null ? 1 : 0,
                    ["AttachmentCount"] = ((int?)current?["AttachmentCount"] ?? 0) + ((int?)next?["AttachmentCount"] ?? 0),
                    ["ShowAvailibitity"] = current == null,
                    ["AvailabilityDate"] = user["availability"]?["FromDate"]?.DeepClone(),
                    ["NotificationUnreadCount"] = List(user, "notifications").Count(n => n["ReadOnTime"] == null),
                    ["Nationality"] = (string)profile["Nationality"],
                    ["NationalityId"] = (string)profile["NationalityId"],
                    ["DocumentListCacheToken"] = Hash(user["documents"]),
                    ["TravelMainList"] = new JsonArray(TravelEndpoints.Upcoming(user, DateTime.Now).ToArray())
                });
            });

            app.MapGet("wf/api/tasks/details/group", (HttpContext ctx) =>
            {
                var groups = List(Store.User(ctx), "tasks")
                    .GroupBy(t => (int?)t["Status"] == 10 ? "Completed" : (string)t["TaskGroupName"] ?? "Other")
                    .Select((g, i) => (JsonNode)new JsonObject
                    {
                        ["GroupName"] = g.Key,
                        ["GroupGuidelines"] = (string)store.Data["taskGroupGuidelines"]?[g.Key],
                        ["GroupSequence"] = g.Key == "Completed" ? 1000 : i + 1,
                        ["Count"] = g.Count(),
                        ["Tasks"] = new JsonArray(g.Select(UserTask).ToArray())
                    }).ToArray();
                return Store.Json(new JsonObject { ["Results"] = new JsonArray(groups), ["Count"] = groups.Length, ["Success"] = true });
            });

            // The campaign tasks (those that carry CampaignData) the home page shows in its carousel.
            app.MapGet("wf/api/tasks/campaign", (HttpContext ctx) =>
            {
                var campaigns = List(Store.User(ctx), "tasks").Where(t => t["CampaignData"] != null && (int?)t["Status"] != 10)
                    .Select(UserTask).ToArray();
                return Store.Json(new JsonObject { ["Results"] = new JsonArray(campaigns), ["Count"] = campaigns.Length, ["Success"] = true });
            });

            app.MapGet("wf/api/crew/documentsummary", (HttpContext ctx) =>
            {
                var documents = List(Store.User(ctx), "documents").ToList();
                return Store.Json(new JsonObject
                {
                    ["ExpiredCount"] = documents.Count(d => DocumentEndpoints.Expiry(d) == "Expired"),
                    ["ExpiringCount"] = documents.Count(d => DocumentEndpoints.Expiry(d) == "Expiring"),
                    ["ValidatingCount"] = documents.Count(d => (string)d["Status"] == "Validating"),
                    ["MissingScanCount"] = documents.Count(d => (bool?)d["HasScan"] != true)
                });
            });

            app.MapGet("wf/api/crew/currentassignment/summary", (HttpContext ctx) => Maybe(Current(Store.User(ctx))));
            app.MapGet("wf/api/crew/currentassignment", (HttpContext ctx) => Maybe(Current(Store.User(ctx))));
            app.MapGet("wf/api/crew/nextassignment/summary", (HttpContext ctx) => Maybe(Next(Store.User(ctx))));
            app.MapGet("wf/api/crew/nearestacceptednextassignment", (HttpContext ctx) => Maybe(Next(Store.User(ctx))));
            app.MapGet("wf/api/crew/plannedassignments", (HttpContext ctx) => Store.Json(new JsonArray(List(Store.User(ctx), "assignments")
                .Where(a => Store.Date(a["StartDate"]) > DateTime.Now).Select(Shaped).ToArray())));
            // The offers still open, with the days left and the expiry date the home card shows.
            app.MapGet("wf/api/crew/nanassignments/summary", (HttpContext ctx) => Store.Json(new JsonArray(List(Store.User(ctx), "pencilledAssignments")
                .Where(p => (string)p["ResponseTypeDescription"] != "Accept" && (string)p["ResponseTypeDescription"] != "Reject")
                .Select(p =>
                {
                    var offer = p.DeepClone().AsObject();
                    var expiry = Store.Date(p["OfferExpiry"]) ?? DateTime.Now;
                    offer["RemainingDay"] = Math.Round(Math.Abs((expiry - DateTime.Now).TotalDays)).ToString();
                    offer["OfferExpiryExpectedFormat"] = expiry.ToString("dddd, dd MMMM yyyy");
                    return (JsonNode)offer;
                }).ToArray())));

            app.MapGet("wf/api/crew/crewprofile", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var profile = user["profile"];
                var address = user["address"];
                var documents = List(user, "documents").ToList();
                bool Has(JsonNode node, string name) => !string.IsNullOrWhiteSpace(Store.Str(node, name));
                return Store.Json(new JsonObject
                {
                    ["CrewId"] = (string)user["crewId"],
                    ["ProfilePic"] = Has(profile, "ProfilePicture"),
                    ["SocialSecurityAndTax"] = Has(profile, "CrewTaxNo") && Has(profile, "CrewSocialSecNo"),
                    ["PersonalDetails"] = Has(profile, "FirstName") && Has(profile, "LastName") && Has(profile, "Gender"),
                    ["PrimaryEmail"] = Has(profile, "CrewPrimaryEmailId"),
                    ["PrimaryMobile"] = Has(profile, "CrewPrimaryMobileNumber"),
                    ["PrimaryPhone"] = Has(profile, "CrewPrimaryPhoneNumber"),
                    ["PPE"] = user["uniformSizes"] is JsonObject sizes && sizes.Count > 0,
                    ["Availability"] = user["availability"]?["FromDate"] != null,
                    ["NextOfKin"] = List(user, "nextOfKin").Any(),
                    ["Addresses"] = Has(address, "AddressLine1") && Has(address, "CountryId"),
                    ["PlaceOfBirth"] = Has(profile, "PlaceOfBirth"),
                    ["MaritalStatus"] = Has(profile, "MaritalStatusId"),
                    ["PhysicalCharacteristics"] = user["physicalCharacteristics"] is JsonObject body && body.Count > 0,
                    ["InternationalAirport"] = List(user, "airports").Any(a => string.Equals((string)a["Type"], "international", StringComparison.OrdinalIgnoreCase)),
                    ["Documents"] = new JsonArray(store.Data["requiredDocuments"].AsArray().Select(r =>
                    {
                        var held = documents.FirstOrDefault(d => (string)d["DocumentId"] == (string)r["DocumentId"]);
                        return (JsonNode)new JsonObject
                        {
                            ["DocumentId"] = (string)r["DocumentId"],
                            ["Name"] = (string)r["Name"],
                            ["RecordId"] = (string)held?["Id"],
                            ["Number"] = (string)held?["Number"],
                            ["IssueDate"] = held?["IssueDate"]?.DeepClone(),
                            ["ExpiryDate"] = held?["ExpiryDate"]?.DeepClone(),
                            ["Country"] = (string)held?["Country"],
                            ["IsCompleted"] = held != null && (bool?)held["HasScan"] == true
                        };
                    }).ToArray())
                });
            });

            app.MapGet("wf/api/crew/clientbranding", (HttpContext ctx) =>
            {
                var branding = ContentEndpoints.Company(store, Store.User(ctx))?["branding"];
                return branding == null ? Store.NotFound("The client branding") : Store.Json(branding);
            });

            app.MapGet("wf/api/crew", (HttpContext ctx) => Store.Json(ProfileEndpoints.Profile(store, Store.User(ctx))));
            app.MapGet("wf/api/crew/profiledetail", (HttpContext ctx) => Store.Json(ProfileEndpoints.Profile(store, Store.User(ctx))));
            app.MapGet("wf/api/Crew/PrimaryAddressDetails", (HttpContext ctx) => Store.Json(Store.User(ctx)["address"]));
            app.MapGet("wf/api/crew/airportdetails", (HttpContext ctx) => Store.Json(Store.User(ctx)["airports"] ?? new JsonArray()));

            app.MapGet("wf/api/crew/vloyalty/access", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var menu = ContentEndpoints.Company(store, user)?["menu"];
                var shown = (bool?)menu?["ShowVLoyalty"] == true;
                return Store.Json(new JsonObject
                {
                    // The app's codes: registered 0 or 1 (none otherwise); display 0 offers joining.
                    ["UserRegisteredStatus"] = (string)user["vloyalty"]?["RegistrationStatus"] == "Registered" ? 1 : null,
                    ["ClientDisplayStatus"] = shown ? 0 : null,
                    ["ShowVLoyaltyPanel"] = shown,
                    ["VLoyaltyName"] = (string)menu?["VLoyaltyDisplayName"],
                    ["VLoyaltyConfig"] = menu?["VLoyaltyConfig"]?.DeepClone()
                });
            });

            app.MapGet("vloyalty/api/User/session", (HttpContext ctx, string crewId) =>
            {
                var user = Store.User(ctx);
                return crewId != (string)user["crewId"] || user["vloyalty"] == null
                    ? Results.Json(new { Message = "No loyalty account for this crew member." }, statusCode: StatusCodes.Status403Forbidden)
                    : Store.Json(new JsonObject { ["SessionUri"] = $"{ctx.Request.Scheme}://{ctx.Request.Host}/vloyalty/portal?session={Hash(JsonValue.Create(crewId + DateTime.UtcNow.Ticks))}" });
            });
            app.MapGet("wf/api/crew/androidpass", (HttpContext ctx) =>
                Store.Json(JsonValue.Create($"{ctx.Request.Scheme}://{ctx.Request.Host}/wallet/pass/{(string)Store.User(ctx)["crewId"]}")));

            app.MapGet("vloyalty/api/User", (HttpContext ctx, string crewId) =>
            {
                var user = Store.User(ctx);
                if (crewId != (string)user["crewId"])
                {
                    return Store.Forbidden();
                }
                var loyalty = user["vloyalty"];
                return Store.Json(new JsonObject
                {
                    ["CrewId"] = (string)user["crewId"],
                    ["Firstname"] = (string)user["profile"]["FirstName"],
                    ["Surname"] = (string)user["profile"]["LastName"],
                    ["Email"] = (string)user["email"],
                    ["RegistrationStatus"] = (string)loyalty?["RegistrationStatus"] ?? "NotRegistered",
                    ["RegistrationDate"] = loyalty?["RegistrationDate"]?.DeepClone(),
                    ["LastDataRefreshDate"] = DateTime.UtcNow,
                    ["PointsTotal"] = (int?)loyalty?["PointsTotal"] ?? 0,
                    ["VloyaltyPointText"] = $"{(int?)loyalty?["PointsTotal"] ?? 0} points"
                });
            });
        }

        /// <summary>The list under a crew member's property, empty when there is none.</summary>
        public static System.Collections.Generic.IEnumerable<JsonObject> List(JsonObject user, string name) =>
            (user[name] as JsonArray)?.Select(n => n.AsObject()) ?? Enumerable.Empty<JsonObject>();

        /// <summary>A copy of a task as the task details read it: each additional data's Content as JSON text.</summary>
        public static JsonNode UserTask(JsonObject task)
        {
            var copy = task.DeepClone().AsObject();
            foreach (var data in List(copy, "AdditionalData").Where(d => d["Content"] is JsonObject))
            {
                data["Content"] = data["Content"].ToJsonString();
            }
            return copy;
        }

        /// <summary>The crew member's assignment with the set id, if any.</summary>
        public static JsonObject Assignment(JsonObject user, string setId) =>
            List(user, "assignments").FirstOrDefault(a => setId != null && (string)a["SetId"] == setId);

        /// <summary>The assignment running today, if any.</summary>
        public static JsonNode Current(JsonObject user) => Shaped(List(user, "assignments")
            .FirstOrDefault(a => Store.Date(a["StartDate"]) <= DateTime.Now && DateTime.Now < Store.Date(a["EndDate"])));

        /// <summary>The nearest accepted assignment still to start, if any.</summary>
        public static JsonNode Next(JsonObject user) => Shaped(List(user, "assignments")
            .Where(a => Store.Date(a["StartDate"]) > DateTime.Now && (string)a["ResponseStatus"] == "Accepted")
            .OrderBy(a => Store.Date(a["StartDate"])).FirstOrDefault());

        /// <summary>A copy of an assignment with the day counts the app shows filled in.</summary>
        private static JsonNode Shaped(JsonObject assignment)
        {
            if (assignment == null)
            {
                return null;
            }
            var copy = assignment.DeepClone().AsObject();
            var today = DateTime.Today;
            var start = Store.Date(assignment["StartDate"]) ?? today;
            var end = Store.Date(assignment["EndDate"]) ?? today;
            copy["StartIn"] = Math.Max(0, (start.Date - today).Days);
            copy["RemainingDays"] = Math.Max(0, (end.Date - today).Days);
            copy["IsEmbark"] = start > DateTime.Now;
            return copy;
        }

        /// <summary>200 with the object, or 200 with no body (the app reads that as none).</summary>
        private static IResult Maybe(JsonNode node) => node == null ? Results.Ok() : Store.Json(node);

        private static string Hash(JsonNode node) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(node?.ToJsonString() ?? ""))).Substring(0, 16);
    }
}
