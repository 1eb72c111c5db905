// Part of the backend stand-in for the app's REST servers: expense claims, their lines and receipts (exp/, wf/api/crew/expense).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// A crew member's expense claims (`expenses`: headers holding their Details, each holding its
    /// ExpenseImages with the receipt's bytes). Totals and counts are computed on every read;
    /// deleted claims, lines and receipts stay in the store marked IsCancelled and are not listed.
    /// </summary>
    public static class ExpenseEndpoints
    {
        /// <summary>Draft; a claim with the office (submitted or later) can't be changed or deleted.</summary>
        public const int Draft = 3;

        /// <summary>Paid out (Archived) and returned claims are the ones that may be marked historical.</summary>
        public static readonly int[] Closed = { 15, 23 };

        public static void Map(WebApplication app, Store store)
        {
            // The OData filter names the type (Category or Activity) and whether seafarers may use it.
            app.MapGet("exp/api/reference/categories", (HttpContext ctx) =>
            {
                var filter = ctx.Request.Query["$filter"].ToString();
                var type = Regex.Match(filter, @"CategoryType eq '(\w+)'").Groups[1].Value;
                var seafarer = Regex.Match(filter, @"SeafarerCategory eq (true|false)").Groups[1].Value;
                return Store.Json(new JsonArray(store.Data["reference"]["expenseCategories"].AsArray()
                    .Where(c => (type == "" || (string)c["CategoryType"] == type) && (seafarer == "" || ((bool)c["SeafarerCategory"]).ToString().ToLowerInvariant() == seafarer))
                    .Select(c => (JsonNode)new JsonObject { ["Id"] = (int)c["Id"], ["Name"] = (string)c["Name"] }).ToArray()));
            });

            // The assignments a claim can be made for: the crew member's sea service with its vessel,
            // in the company's contract currency.
            app.MapGet("wf/api/crew/expense/assignment", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var expense = ContentEndpoints.Company(store, user)?["expense"];
                return Store.Json(new JsonArray(SeaServiceEndpoints.Services(store, user).OrderByDescending(s => Store.Date(s["StartDate"])).Select(s => (JsonNode)new JsonObject
                {
                    ["CrewServiceId"] = (string)s["ServiceDetailId"],
                    ["VesselId"] = (string)s["VesselId"],
                    ["VesselName"] = (string)s["VesselName"],
                    ["RankDescription"] = (string)s["Rank"],
                    ["AccountingId"] = (string)expense?["AccountingId"],
                    ["ServiceStartDate"] = Store.Date(s["StartDate"]),
                    ["ServiceEndDate"] = Store.Date(s["EndDate"]),
                    ["ContractCurrency"] = (string)expense?["ContractCurrency"]
                }).ToArray()));
            });

            app.MapGet("exp/api/Expense/headers", (HttpContext ctx, string encodedCrewId) =>
            {
                var user = Store.User(ctx);
                if (Store.Decode(encodedCrewId ?? "") != (string)user["crewId"])
                {
                    return Store.Forbidden();
                }
                return Store.Json(new JsonArray(Claims(user).Select(Shaped).ToArray()));
            });
            app.MapGet("exp/api/Expense/header", (HttpContext ctx, int id) =>
            {
                var claim = Claim(ctx, id);
                return claim == null ? Store.NotFound("The expense claim") : Store.Json(Shaped(claim));
            });

            app.MapPost("exp/api/Expense/header", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var user = Store.User(ctx);
                if (string.IsNullOrWhiteSpace(Store.Str(body, "Comments")))
                {
                    return Store.Invalid("Comments", "Enter a description of the claim.");
                }
                var service = Store.Str(body, "ServiceRecordId") ?? Store.Str(body, "ServicerecordId");
                if (!CrewEndpoints.List(user, "seaService").Any(s => (string)s["ServiceDetailId"] == service))
                {
                    return Store.Invalid("ServiceRecordId", "Choose one of your assignments.");
                }
                var claim = new JsonObject { ["Id"] = NextId(store, c => new[] { c }), ["CrewId"] = (string)user["crewId"], ["ServiceRecordId"] = service, ["CreatedOn"] = DateTime.UtcNow, ["IsHistorical"] = false };
                Copy(claim, body, "Fullname", "PCN", "AssignmentDescription", "VesselId", "VesselName", "StatusId", "CategoryId", "ActivityId", "Comments", "Currency",
                    "SubmittedDate", "PaymentType", "PaymentMethodId", "RankId", "RankShortCode", "CompanyAccountingId", "IsCancelled");
                claim["Details"] = new JsonArray();
                ProfileEndpoints.Part(user, "expenses", true).AsArray().Add(claim);
                return Store.Json(Shaped(claim));
            });

            // Deleting a claim is this update with IsCancelled set; only a draft may be changed.
            app.MapMethods("exp/api/Expense/header", new[] { "PATCH" }, async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var (claim, refusal) = DraftClaim(ctx, body);
                if (refusal != null)
                {
                    return refusal;
                }
                Copy(claim, body, "AssignmentDescription", "VesselId", "VesselName", "StatusId", "ActivityId", "Comments", "Currency", "SubmittedDate", "PaymentType", "PaymentMethodId", "IsCancelled");
                return Store.Json(Shaped(claim));
            });

            app.MapMethods("exp/api/Expense/header/markashistorical", new[] { "PATCH" }, (HttpContext ctx, int headerId) =>
            {
                var claim = Claim(ctx, headerId);
                var allowed = claim != null && Closed.Contains((int?)claim["StatusId"] ?? 0);
                if (allowed)
                {
                    claim["IsHistorical"] = true;
                }
                return Store.Json(new JsonObject { ["Results"] = allowed, ["Count"] = allowed ? 1 : 0, ["Success"] = allowed });
            });

            // An edited claim with all its lines: lines without an Id are added, the others updated;
            // receipts without an Id are stored.
            app.MapMethods("exp/api/Expense/header/office", new[] { "PATCH" }, async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var (claim, refusal) = DraftClaim(ctx, body);
                if (refusal != null)
                {
                    return refusal;
                }
                Copy(claim, body, "AssignmentDescription", "VesselId", "VesselName", "StatusId", "ActivityId", "Comments", "Currency", "SubmittedDate", "PaymentType", "PaymentMethodId", "RankId", "RankShortCode");
                foreach (var line in (Store.Get(body, "ExpenseDetails") as JsonArray) ?? new JsonArray())
                {
                    var detail = Detail(claim, (int?)Store.Get(line, "Id") ?? 0);
                    if (detail == null)
                    {
                        AddDetail(store, claim, line);
                    }
                    else
                    {
                        UpdateDetail(store, detail, line);
                    }
                }
                return Store.Json(body);
            });

            app.MapPost("exp/api/Expense/detail", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var claim = Claim(ctx, (int?)Store.Get(body, "ExpenseHeaderId") ?? 0);
                if (claim == null)
                {
                    return Store.NotFound("The expense claim");
                }
                if (string.IsNullOrWhiteSpace(Store.Str(body, "Description")))
                {
                    return Store.Invalid("Description", "Enter a description of the expense.");
                }
                return Store.Json(Shaped(AddDetail(store, claim, body), claim));
            });

            // Updates a line, or deletes it with IsCancelled set.
            app.MapMethods("exp/api/Expense/detail", new[] { "PATCH" }, async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var claim = Claim(ctx, (int?)Store.Get(body, "ExpenseHeaderId") ?? 0);
                var detail = claim == null ? null : Detail(claim, (int?)Store.Get(body, "Id") ?? 0);
                if (detail == null)
                {
                    return Store.NotFound("The expense line");
                }
                UpdateDetail(store, detail, body);
                return Store.Json(Shaped(detail, claim));
            });

            // Removes (IsCancelled) or annotates a stored receipt.
            app.MapMethods("exp/api/Expense/image", new[] { "PATCH" }, async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var image = Receipts(Store.User(ctx)).FirstOrDefault(i => (int)i["Id"] == ((int?)Store.Get(body, "Id") ?? 0)
                    && (int)i["ExpenseDetailId"] == ((int?)Store.Get(body, "ExpenseDetailId") ?? 0));
                if (image == null)
                {
                    return Store.NotFound("The receipt");
                }
                Copy(image, body, "Notes", "IsCancelled");
                image["UpdatedOn"] = DateTime.UtcNow;
                return Store.Json(Receipt(image));
            });

            app.MapGet("exp/api/Media/Download", (HttpContext ctx, int id) =>
            {
                var image = Receipts(Store.User(ctx)).FirstOrDefault(i => (int)i["Id"] == id && (bool?)i["IsCancelled"] != true);
                if (image == null)
                {
                    return Store.NotFound("The receipt");
                }
                var type = ((string)image["FileType"] ?? "").TrimStart('.').ToLowerInvariant();
                return Results.File(Convert.FromBase64String((string)image["Base64File"]), type == "pdf" ? "application/pdf" : "image/" + (type == "jpg" ? "jpeg" : type), (string)image["DisplayFilename"]);
            });
        }

        /// <summary>The crew member's claims that are not deleted.</summary>
        public static IEnumerable<JsonObject> Claims(JsonObject user) => CrewEndpoints.List(user, "expenses").Where(c => (bool?)c["IsCancelled"] != true);

        /// <summary>The live lines of a claim.</summary>
        public static IEnumerable<JsonObject> Lines(JsonObject claim) => CrewEndpoints.List(claim, "Details").Where(d => (bool?)d["IsCancelled"] != true);

        /// <summary>A claim as the app reads it: its live lines and receipts, their count and total.</summary>
        public static JsonObject Shaped(JsonObject claim)
        {
            var copy = claim.DeepClone().AsObject();
            var lines = Lines(claim).ToList();
            copy["Details"] = new JsonArray(lines.Select(d => (JsonNode)Shaped(d, claim)).ToArray());
            copy["DetailItems"] = lines.Count;
            copy["TotalValue"] = Math.Round(lines.Sum(d => (double?)d["Value"] ?? 0), 2);
            copy["ServicerecordId"] = (string)claim["ServiceRecordId"];
            return copy;
        }

        private static JsonObject Shaped(JsonObject detail, JsonObject claim)
        {
            var copy = detail.DeepClone().AsObject();
            var images = CrewEndpoints.List(detail, "ExpenseImages").Where(i => (bool?)i["IsCancelled"] != true).ToList();
            copy["ExpenseImages"] = new JsonArray(images.Select(i => (JsonNode)Receipt(i)).ToArray());
            copy["ExpenseImagesItems"] = images.Count;
            copy["ExpenseHeaderId"] = (int)claim["Id"];
            return copy;
        }

        /// <summary>A receipt's record without its bytes (those come from Media/Download).</summary>
        private static JsonObject Receipt(JsonObject image)
        {
            var copy = image.DeepClone().AsObject();
            copy.Remove("Base64File");
            return copy;
        }

        private static JsonObject Claim(HttpContext ctx, int id) => Claims(Store.User(ctx)).FirstOrDefault(c => (int)c["Id"] == id);

        /// <summary>The claim the body names by its Id, or the reply refusing the change: not found, or no longer a draft.</summary>
        private static (JsonObject, IResult) DraftClaim(HttpContext ctx, JsonNode body)
        {
            var claim = Claim(ctx, (int?)Store.Get(body, "Id") ?? 0);
            return (claim, claim == null ? Store.NotFound("The expense claim")
                : (int?)claim["StatusId"] != Draft ? Store.Invalid("StatusId", "The claim is with the office and can't be changed.") : null);
        }

        private static JsonObject Detail(JsonObject claim, int id) => Lines(claim).FirstOrDefault(d => (int)d["Id"] == id);

        private static IEnumerable<JsonObject> Receipts(JsonObject user) =>
            Claims(user).SelectMany(Lines).SelectMany(d => CrewEndpoints.List(d, "ExpenseImages"));

        private static JsonObject AddDetail(Store store, JsonObject claim, JsonNode body)
        {
            var detail = new JsonObject
            {
                ["Id"] = NextId(store, c => CrewEndpoints.List(c, "Details")), ["ExpenseHeaderId"] = (int)claim["Id"], ["StatusId"] = (int?)claim["StatusId"],
                ["CreatedOn"] = DateTime.UtcNow, ["IsCancelled"] = false, ["ExpenseImages"] = new JsonArray()
            };
            UpdateDetail(store, detail, body);
            ((JsonArray)claim["Details"]).Add(detail);
            return detail;
        }

        /// <summary>Copies a line's fields and stores the receipts it carries that have no Id yet.</summary>
        private static void UpdateDetail(Store store, JsonObject detail, JsonNode body)
        {
            Copy(detail, body, "CategoryId", "ActivityId", "Description", "Value", "Currency", "CountryCode", "UserNotes", "StatusId", "ExpenseDate",
                "AccountId", "AccountDescription", "CompanyAccountingId", "CompanyAccountingDescription", "CompanyAccountingType", "ChartHeaderId", "IsCancelled");
            detail["UpdatedOn"] = DateTime.UtcNow;
            foreach (var image in ((Store.Get(body, "ExpenseImages") as JsonArray) ?? new JsonArray()).Where(i => Store.Get(i, "Id") == null && Store.Str(i, "Base64File") != null))
            {
                var id = NextId(store, c => CrewEndpoints.List(c, "Details").SelectMany(d => CrewEndpoints.List(d, "ExpenseImages")));
                var name = Store.Str(image, "Filename");
                ((JsonArray)detail["ExpenseImages"]).Add(new JsonObject
                {
                    ["Id"] = id, ["ExpenseDetailId"] = (int)detail["Id"], ["ImageSequence"] = (int?)Store.Get(image, "ImageSequence"),
                    ["FileSize"] = Convert.FromBase64String(Store.Str(image, "Base64File")).Length, ["FileKey"] = $"receipts/{(int)detail["Id"]}/{id}-{name}",
                    ["DisplayFilename"] = name, ["FileType"] = Store.Str(image, "FileType"), ["Notes"] = Store.Str(image, "Notes"), ["CloudStatus"] = 1,
                    ["CreatedOn"] = DateTime.UtcNow, ["UploadedOn"] = DateTime.UtcNow, ["IsCancelled"] = false, ["Base64File"] = Store.Str(image, "Base64File")
                });
            }
        }

        /// <summary>Copies the named fields the body carries (matched case-insensitively) onto the record.</summary>
        private static void Copy(JsonObject record, JsonNode body, params string[] names)
        {
            foreach (var name in names)
            {
                var value = Store.Get(body, name);
                if (value != null)
                {
                    record[name] = value.DeepClone();
                }
            }
        }

        /// <summary>One more than the highest id of the records found in every crew member's claims (deleted ones too).</summary>
        private static int NextId(Store store, Func<JsonObject, IEnumerable<JsonObject>> records) =>
            store.Crew.SelectMany(u => CrewEndpoints.List(u, "expenses")).SelectMany(records).Select(r => (int)r["Id"]).DefaultIfEmpty(0).Max() + 1;
    }
}
