// Part of the backend stand-in for the app's REST servers: profile details and their updates (wf/api/crew, wf/api/crewing, maint/).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The profile pages: each update writes into the crew member's record, and the reads return it.
    /// </summary>
    public static class ProfileEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/crew/overview", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var profile = user["profile"];
                var past = CrewEndpoints.List(user, "assignments").Where(a => Store.Date(a["EndDate"]) <= DateTime.Now).ToList();
                return Store.Json(new JsonObject
                {
                    ["CrewId"] = (string)user["crewId"],
                    ["FullName"] = (string)profile["FullName"],
                    ["RankDescription"] = (string)profile["RankDescription"],
                    ["Nationality"] = (string)profile["Nationality"],
                    ["DateOfBirth"] = (string)user["dateOfBirth"],
                    ["ProfilePicture"] = (string)profile["ProfilePicture"],
                    ["Status"] = CrewEndpoints.Current(user) != null ? "Onboard" : "On Leave",
                    ["ServiceCount"] = past.Count,
                    ["SeaDays"] = past.Sum(a => (int)((Store.Date(a["EndDate"]) - Store.Date(a["StartDate"]))?.TotalDays ?? 0))
                });
            });

            // Uniform sizes are read with the boiler suit size's description; the PPE update sends the size's id and the shoe size.
            app.MapGet("wf/api/crew/uniformsizes", (HttpContext ctx) =>
            {
                var sizes = Part(Store.User(ctx), "uniformSizes").DeepClone().AsObject();
                sizes["BoilerSuitSizeDescription"] = (string)store.Data["reference"]["boilerSuitSizes"][(string)sizes["BoilerSuitSize"] ?? ""];
                return Store.Json(sizes);
            });
            app.MapPost("wf/api/crew/uniformsizes/update", async Task<IResult> (HttpContext ctx) => Store.Json(Merge(Part(Store.User(ctx), "uniformSizes"), await Store.Body(ctx))));
            app.MapPost("wf/api/crew/ppe/update", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var boilerSuit = Store.Str(body, "BoilerSuitSize");
                var shoe = Store.Str(body, "ShoeSize");
                if (store.Data["reference"]["boilerSuitSizes"][boilerSuit ?? ""] == null || !int.TryParse(shoe, out _))
                {
                    return Store.Invalid("BoilerSuitSize", "A known boiler suit size and a shoe size are required.");
                }
                var sizes = Part(Store.User(ctx), "uniformSizes");
                sizes["BoilerSuitSize"] = boilerSuit;
                sizes["ShoeSizeCm"] = shoe;
                return Store.Json(true);
            });
            app.MapGet("wf/api/crew/physicalcharacteristics", (HttpContext ctx) => Store.Json(Part(Store.User(ctx), "physicalCharacteristics")));
            app.MapPost("wf/api/crew/physicalcharacteristics/update", async (HttpContext ctx) =>
            {
                var body = (await Store.Body(ctx)) as JsonObject;
                if (string.IsNullOrWhiteSpace(Store.Str(body, "HeightInCm")) || string.IsNullOrWhiteSpace(Store.Str(body, "WeightInKg")))
                {
                    return Store.Invalid("HeightInCm", "The height and weight are required.");
                }
                body.Remove("CrewId");
                var characteristics = Merge(Part(Store.User(ctx), "physicalCharacteristics"), body);
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["RecordsAffected"] = 1, ["Result"] = characteristics.DeepClone() });
            });

            app.MapPost("wf/api/Crew/UpdateAddress", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                if (string.IsNullOrWhiteSpace(Store.Str(body, "addressLine1")) || UserEndpoints.Country(store, Store.Str(body, "countryId")) == null)
                {
                    return Store.Invalid("addressLine1", "An address line and a known country are required.");
                }
                var address = Part(Store.User(ctx), "address");
                Merge(address, body);
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["RecordsAffected"] = 1, ["Result"] = address.DeepClone() });
            });

            app.MapPost("wf/api/Crew/updatecrew", async (HttpContext ctx) =>
            {
                Merge(Store.User(ctx)["profile"].AsObject(), await Store.Body(ctx));
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["RecordsAffected"] = 1 });
            });

            app.MapPost("wf/api/crew/placeofbirth/update", async (HttpContext ctx) =>
            {
                var place = Store.Str(await Store.Body(ctx), "PlaceOfBirth");
                return string.IsNullOrWhiteSpace(place) ? Store.Invalid("PlaceOfBirth", "The place of birth is required.") : Saved(Store.User(ctx)["profile"]["PlaceOfBirth"] = place);
            });

            app.MapPost("wf/api/crew/detail/maritalstatus/update", async (HttpContext ctx) =>
            {
                var id = Store.Str(await Store.Body(ctx), "MaritalStatusId");
                return store.Data["reference"]["maritalStatus"].AsArray().Any(m => (string)m["Identifier"] == id)
                    ? Saved(Store.User(ctx)["profile"]["MaritalStatusId"] = id)
                    : Store.Invalid("MaritalStatusId", "Unknown marital status.");
            });

            app.MapPost("wf/api/Crew/detail/taxcode/update", async Task<IResult> (HttpContext ctx) => Codes(ctx, await Store.Body(ctx), "TaxCode", "TaxOrigin", "CrewTaxNo", "CrewTaxOrigin"));
            app.MapPost("wf/api/Crew/detail/socialsecuritycode/update", async Task<IResult> (HttpContext ctx) => Codes(ctx, await Store.Body(ctx), "SocialSecurityCode", "SocialSecurityOrigin", "CrewSocialSecNo", "CrewSocialSecOrigin"));

            app.MapPost("wf/api/crew/airportdetails/update", async (HttpContext ctx) =>
            {
                var code = Store.Str(await Store.Body(ctx), "AirportCode");
                var airport = store.Data["reference"]["airports"].AsArray().FirstOrDefault(a => (string)a["Id"] == code);
                if (airport == null)
                {
                    return Store.Json(new JsonObject { ["Success"] = false, ["Count"] = 0, ["Error"] = new JsonObject { ["PropertyName"] = "AirportCode", ["ErrorMessage"] = "Unknown airport." } });
                }
                var user = Store.User(ctx);
                var airports = (user["airports"] ??= new JsonArray()).AsArray();
                airports.Remove(airports.FirstOrDefault(a => string.Equals((string)a["Type"], "international", StringComparison.OrdinalIgnoreCase)));
                var entry = new JsonObject { ["Id"] = Store.NewId(), ["CrewId"] = (string)user["crewId"], ["IsPrimary"] = false, ["Type"] = "International", ["Airport"] = airport.DeepClone() };
                airports.Add(entry);
                return Store.Json(new JsonObject { ["Success"] = true, ["Count"] = 1, ["Results"] = entry.DeepClone() });
            });

            app.MapPost("wf/api/crew/profile/picture/add", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                if (string.IsNullOrWhiteSpace(Store.Str(body, "FileName")))
                {
                    return Store.Invalid("FileName", "A picture file is required.");
                }
                Store.User(ctx)["profile"]["ProfilePicture"] = Store.Str(body, "FileName");
                return Store.Json(new JsonObject { ["Success"] = true, ["Count"] = 1, ["Results"] = body.DeepClone() });
            });

            // Next of kin: saved by NextOfKinId (a new one gets an id); IsCancelled removes it.
            app.MapGet("wf/api/crew/nextofkin", (HttpContext ctx) => Store.Json(Part(Store.User(ctx), "nextOfKin", true)));
            app.MapGet("wf/api/crew/nextofkinsummary", (HttpContext ctx) => Store.Json(Part(Store.User(ctx), "nextOfKin", true)));
            app.MapGet("wf/api/crew/nextofkin/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                var kin = CrewEndpoints.List(Store.User(ctx), "nextOfKin").FirstOrDefault(k => (string)k["NextOfKinId"] == id);
                return kin == null ? Store.NotFound("The next of kin") : Store.Json(kin);
            });
            app.MapPost("wf/api/crew/savenextofkin", async (HttpContext ctx) =>
            {
                var body = (await Store.Body(ctx)) as JsonObject;
                var list = Part(Store.User(ctx), "nextOfKin", true).AsArray();
                var id = Store.Str(body, "NextOfKinId");
                var existing = list.FirstOrDefault(k => (string)k["NextOfKinId"] == id);
                if (Store.Get(body, "IsCancelled")?.GetValue<bool>() == true)
                {
                    return existing == null ? Store.NotFound("The next of kin") : Saved(list.Remove(existing));
                }
                if (string.IsNullOrWhiteSpace(Store.Str(body, "Name")) || string.IsNullOrWhiteSpace(Store.Str(body, "RelationshipTypeId")))
                {
                    return Store.Invalid("Name", "The name and relationship are required.");
                }
                var kin = existing?.AsObject() ?? new JsonObject();
                Merge(kin, body);
                kin["NextOfKinId"] = existing != null ? id : Store.NewId();
                kin["FullName"] = string.Join(" ", new[] { (string)kin["Name"], (string)kin["MiddleNames"], (string)kin["Surname"] }.Where(s => !string.IsNullOrWhiteSpace(s)));
                if (existing == null)
                {
                    list.Add(kin);
                }
                if ((bool?)kin["IsPrimary"] == true)
                {
                    foreach (var other in list.Where(k => k != kin))
                    {
                        other["IsPrimary"] = false;
                    }
                }
                return Store.Json(true);
            });

            app.MapGet("wf/api/crewing/availability", (HttpContext ctx) => Store.Json(Part(Store.User(ctx), "availability")));
            // The update sends AvailabilityInput {fromDate, contractLength, contractLengthUnit}; both read the AvailabilityResponse shape.
            app.MapPost("wf/api/crewing/availability/update", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var from = Store.Date(Store.Get(body, "fromDate"));
                if (from == null || from < DateTime.Today || from > DateTime.Today.AddYears(1))
                {
                    return Store.Invalid("fromDate", "The availability date must be from today to a year ahead.");
                }
                var availability = Part(Store.User(ctx), "availability");
                availability["FromDate"] = from.Value.ToString("yyyy-MM-ddTHH:mm:ss");
                availability["ContractLength"] = Store.Get(body, "contractLength")?.DeepClone();
                availability["ContractUnitType"] = Store.Str(body, "contractLengthUnit");
                return Store.Json(availability);
            });

            // Bank accounts (allotments).
            app.MapGet("wf/api/crew/bank/account/{onlyIsActive}", (HttpContext ctx, bool onlyIsActive) => Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "bankAccounts")
                .Where(b => !onlyIsActive || (bool?)b["IsActive"] != false).Select(b => b.DeepClone()).ToArray())));
            app.MapPost("wf/api/crew/bank/account/add", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx) as JsonObject;
                if (string.IsNullOrWhiteSpace(Store.Str(body, "AccountNo")) || string.IsNullOrWhiteSpace(Store.Str(body, "BankName"))
                    || string.IsNullOrWhiteSpace(Store.Str(body, "Base64Attachment")))
                {
                    return Store.Json(new JsonObject { ["Success"] = false, ["Count"] = 0, ["Error"] = new JsonObject { ["PropertyName"] = "AccountNo", ["ErrorMessage"] = "The account number, bank and a bank document are required." } });
                }
                var user = Store.User(ctx);
                var account = new JsonObject { ["Id"] = Store.NewId(), ["CrewId"] = (string)user["crewId"], ["IsActive"] = true, ["ApprovalStatus"] = "Pending" };
                Merge(account, body);
                // The code types and country are named as the lists name them; the document's bytes are not kept.
                string CodeType(string type, string id) => (string)store.Data["reference"]["bankCodeTypes"][type].AsArray().FirstOrDefault(c => (string)c["Identifier"] == id)?["Description"];
                account["BankCodeType1Description"] = CodeType("1", Store.Str(body, "BankCodeType1"));
                account["BankCodeType2Description"] = CodeType("2", Store.Str(body, "BankCodeType2"));
                account["CountryDescription"] = (string)UserEndpoints.Country(store, Store.Str(body, "CountryId"))?["Description"];
                account["ShowAllotments"] = Store.Get(body, "FixedAllotment")?.GetValue<bool>() == true;
                // The account's exchange rate is a whole number (the request sends a decimal).
                account["ExchangeRate"] = (int)Math.Round(Store.Get(body, "ExchangeRate")?.GetValue<decimal>() ?? 0);
                account.Remove("Base64Attachment");
                Part(user, "bankAccounts", true).AsArray().Add(account);
                return Store.Json(new JsonObject { ["Success"] = true, ["Count"] = 1, ["Results"] = account.DeepClone() });
            });
            app.MapPost("maint/api/CompanyMaintainer/ValidateIBANNumber", async Task<IResult> (HttpContext ctx) => Iban(store, await Store.Body(ctx)));
            app.MapPost("maint/api/CompanyMaintainer/ValidateIBANNumbeAndUpdateSouceTable", async Task<IResult> (HttpContext ctx) => Iban(store, await Store.Body(ctx)));
            app.MapPost("maint/api/CompanyMaintainer/UpdateIBANSourceMatchKeyId", async (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var request = (store.Data["ibanRequests"] as JsonArray)?.FirstOrDefault(r => (string)r["Id"] == Store.Str(body, "IbanRequestHistoryId"));
                return request == null ? Store.NotFound("The IBAN request") : Saved(request["RequestSourceMatchedId"] = Store.Str(body, "RequestSourceMatchedId"));
            });
        }

        /// <summary>The crew member's profile as CrewMemberDetails reads it: with rank, date of birth, PCN and marital status.</summary>
        public static JsonObject Profile(Store store, JsonObject user)
        {
            var profile = user["profile"].DeepClone().AsObject();
            profile["Rank"] = (string)profile["RankDescription"];
            profile["DOB"] = (string)user["dateOfBirth"];
            profile["PCN"] = (string)user["pcn"];
            profile["MaritalStatus"] = (string)store.Data["reference"]["maritalStatus"].AsArray()
                .FirstOrDefault(m => (string)m["Identifier"] == (string)profile["MaritalStatusId"])?["Description"];
            return profile;
        }

        /// <summary>The crew member's object (or list) under a name, made empty when missing.</summary>
        public static JsonNode Part(JsonObject user, string name, bool list = false) =>
            user[name] ??= list ? new JsonArray() : (JsonNode)new JsonObject();

        /// <summary>Copies the posted fields into the record, matching existing names case-insensitively.</summary>
        public static JsonNode Merge(JsonNode target, JsonNode body)
        {
            var record = target.AsObject();
            foreach (var field in (body as JsonObject)?.ToList() ?? new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, JsonNode>>())
            {
                var name = record.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, field.Key, StringComparison.OrdinalIgnoreCase)) ?? field.Key;
                record[name] = field.Value?.DeepClone();
            }
            return record;
        }

        private static IResult Saved(object _) => Store.Json(true);

        private static IResult Codes(HttpContext ctx, JsonNode body, string code, string origin, string codeField, string originField)
        {
            if (string.IsNullOrWhiteSpace(Store.Str(body, code)))
            {
                return Store.Invalid(code, "The number is required.");
            }
            var profile = Store.User(ctx)["profile"];
            profile[codeField] = Store.Str(body, code);
            profile[originField] = Store.Str(body, origin);
            return Store.Json(true);
        }

        /// <summary>
        /// Checks an IBAN by its ISO 13616 mod-97 check digits; a valid one gets the bank details
        /// the seed holds for its country and bank code.
        /// </summary>
        private static IResult Iban(Store store, JsonNode body)
        {
            var iban = (Store.Str(body, "IBANNo") ?? "").Replace(" ", "").ToUpperInvariant();
            var valid = iban.Length >= 15 && iban.Length <= 34 && iban.All(char.IsLetterOrDigit);
            if (valid)
            {
                var remainder = 0;
                foreach (var c in iban.Substring(4) + iban.Substring(0, 4))
                {
                    foreach (var d in char.IsDigit(c) ? c.ToString() : (c - 'A' + 10).ToString())
                    {
                        remainder = (remainder * 10 + (d - '0')) % 97;
                    }
                }
                valid = remainder == 1;
            }
            // Each check is kept, so the record it was for can be matched to it afterwards.
            var request = new JsonObject { ["Id"] = Store.NewId(), ["IBANNo"] = iban, ["IBANValidationStatus"] = valid ? "Valid" : "Invalid",
                ["RequestSource"] = Store.Str(body, "RequestSource"), ["RequestSourceTable"] = Store.Str(body, "RequestSourceTable"), ["RequestSourceMatchedId"] = Store.Str(body, "RequestSourceMatchedId") };
            (store.Data["ibanRequests"] ??= new JsonArray()).AsArray().Add(request);
            var reply = new JsonObject { ["IBANNo"] = iban, ["IBANValidationStatus"] = valid ? "Valid" : "Invalid", ["IBANRequestHistoryId"] = (string)request["Id"] };
            if (valid && store.Data["reference"]["ibanBanks"][iban.Substring(0, 2) + iban.Substring(4, 4)] is JsonObject bank)
            {
                Merge(reply, bank);
            }
            return Store.Json(reply);
        }
    }
}
