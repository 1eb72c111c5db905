// Part of the backend stand-in for the app's REST servers: the user calls of the web framework (wf/api/user).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Account checks for registration and reset, password and phone changes with emailed or texted
    /// codes, push registration, feedback and account removal. Also the test-only code look-up.
    /// </summary>
    public static class UserEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // Test-only: the live verification codes of an email (no mail or text is sent).
            app.MapGet("_test/codes/{email}", (string email) => Store.Json(store.CodesOf(email)));

            app.MapGet("wf/api/user/validatecrewmemberrecord/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*");
                var user = fields == null ? null : store.FindByEmail(fields[0]);
                if (user == null || Store.Date(user["dateOfBirth"])?.Date != Store.Date(JsonValue.Create(fields[1]))?.Date)
                {
                    return Failed("email", "No crew member record matches this email address and date of birth.");
                }
                if ((string)user["password"] != null)
                {
                    return Failed("email", "An account already exists for this email address.");
                }
                return Store.Json(new JsonObject { ["Results"] = (string)user["crewId"], ["Count"] = 1, ["Success"] = true });
            });

            app.MapGet("wf/api/User/IsCrewEmailAddressValid/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*");
                var user = fields == null ? null : store.FindByEmail(fields[0]);
                return user == null || (string)user["password"] == null
                    ? Store.NotFound("The crew email address")
                    : Store.Json(new JsonObject { ["ID"] = (string)user["crewId"] });
            });

            app.MapPost("wf/api/user/sendpasswordchangecode", (HttpContext ctx) =>
            {
                store.NewCode((string)Store.User(ctx)["email"], "passwordchange");
                return Results.Ok();
            });

            app.MapPost("wf/api/User/UpdateExistingPassword/{**tail}", (HttpContext ctx, string tail) =>
            {
                var user = Store.User(ctx);
                var fields = Store.Base64Path(tail, "*", "*", "*");
                if (fields == null || fields[0] != (string)user["password"])
                {
                    return Store.Invalid("oldPassword", "The current password is not correct.");
                }
                if (!TokenEndpoints.Fits(store, fields[1]))
                {
                    return TokenEndpoints.Weak(store);
                }
                if (!store.UseCode((string)user["email"], "passwordchange", fields[2]))
                {
                    return Store.Invalid("code", "The verification code is not valid or has expired.");
                }
                user["password"] = fields[1];
                return Results.Ok();
            });

            app.MapPost("wf/api/user/sendphonenumberverificationcode/{**tail}", (HttpContext ctx, string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*");
                if (fields == null || Country(store, fields[0]) == null || !fields[1].All(char.IsDigit))
                {
                    return Store.Invalid("phoneNumber", "The country or phone number is not valid.");
                }
                store.NewCode((string)Store.User(ctx)["email"], "phone", fields[0] + " " + fields[1]);
                return Results.Ok();
            });

            app.MapPost("wf/api/user/addverifiedphonenumber/{**tail}", (HttpContext ctx, string tail) =>
            {
                var user = Store.User(ctx);
                var fields = Store.Base64Path(tail, "*", "*", "*");
                if (fields == null || !store.UseCode((string)user["email"], "phone", fields[1], fields[2] + " " + fields[0]))
                {
                    return Store.Invalid("code", "The verification code is not valid or has expired.");
                }
                user["profile"]["CrewPrimaryMobileNumber"] = $"+{Country(store, fields[2])["TelexPrefix"]} {fields[0]}";
                return Results.Ok();
            });

            app.MapPost("wf/api/user/registermobileapp", async (HttpContext ctx) =>
            {
                var request = await Store.Body(ctx);
                var user = Store.User(ctx);
                var installation = Store.Str(request, "SFR_InstallationID");
                if (!string.Equals(Store.Str(request, "ACU_Email")?.Trim(), (string)user["email"], StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(installation))
                {
                    return Store.Invalid("ACU_Email", "The email or installation id does not match the signed-in user.");
                }
                var apps = (user["mobileApps"] ??= new JsonArray()).AsArray();
                apps.Remove(apps.FirstOrDefault(a => (string)a["SFR_InstallationID"] == installation));
                apps.Add(new JsonObject
                {
                    ["SFR_InstallationID"] = installation,
                    ["SFR_DeviceOS"] = Store.Str(request, "SFR_DeviceOS"),
                    ["SFR_IsUserLoggedIn"] = Store.Get(request, "SFR_IsUserLoggedIn")?.GetValue<bool>() ?? false
                });
                return Store.Json(true);
            });

            app.MapPost("wf/api/user/feedback", async (HttpContext ctx) =>
            {
                var request = await Store.Body(ctx);
                var rating = Store.Get(request, "rating");
                if (rating == null)
                {
                    return Store.Invalid("rating", "A rating is required.");
                }
                var feedback = (Store.User(ctx)["feedback"] ??= new JsonArray()).AsArray();
                feedback.Add(new JsonObject { ["rating"] = rating.DeepClone(), ["text"] = Store.Str(request, "encodedText"), ["optionalData"] = Store.Get(request, "optionalData")?.DeepClone(), ["date"] = DateTime.UtcNow });
                return Results.Ok();
            });

            app.MapGet("wf/api/user/deregistermobileaccount", (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                // The app then signs the device out with its still live token (registermobileapp).
                user["password"] = null;
                user.Remove("mobileApps");
                store.Revoke(user, refreshOnly: true);
                return Store.Json(new JsonObject { ["Success"] = true });
            });
        }

        /// <summary>A country by its ISO code (the app sends ISOA3).</summary>
        public static JsonNode Country(Store store, string iso) =>
            store.Data["countries"].AsArray().FirstOrDefault(c => (string)c["ISOA3"] == iso || (string)c["Id"] == iso);

        private static IResult Failed(string field, string message) => Store.Json(new JsonObject
        {
            ["Success"] = false,
            ["Count"] = 0,
            ["Error"] = new JsonObject { ["PropertyName"] = field, ["ErrorMessage"] = message }
        });
    }
}
