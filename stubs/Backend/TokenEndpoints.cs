// Part of the backend stand-in for the app's REST servers: the token service (TokenApiBaseUri, token/).
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Log-in and refresh (form-encoded, user and password in Base64), and the anonymous account
    /// calls whose values travel as Base64 path segments.
    /// </summary>
    public static class TokenEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("token/{method:regex(^(usertokenjwt|token)$)}", async (HttpContext ctx) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                if (form["grant_type"] == "refresh_token")
                {
                    var refreshed = store.Refresh(form["refresh_token"]);
                    return refreshed != null ? Store.Json(refreshed) : Grant("The refresh token is invalid or has expired.");
                }
                if (form["grant_type"] != "password")
                {
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }
                var user = store.FindByEmail(Store.Decode(form["username"]));
                var password = Store.Decode(form["password"]);
                if (user == null || (string)user["password"] == null || (string)user["password"] != password)
                {
                    return Grant("The user name or password is incorrect.");
                }
                user["lastLogin"] = new JsonObject { ["application"] = ctx.Request.Headers["ApplicationName"].ToString(), ["version"] = ctx.Request.Headers["ApplicationVersion"].ToString() };
                return Store.Json(store.IssueTokens(user));
            });

            app.MapPost("token/api/user/passwordRegEx/{clientId}", () => Store.Json(store.Data["passwordPolicy"]));

            app.MapPost("token/api/user/ValidatePassword/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*");
                return fields != null && Fits(store, fields[0]) ? Results.Ok() : Weak(store);
            });

            app.MapPost("token/api/User/Register/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*", "*", "0", "*");
                if (fields == null)
                {
                    return Store.Invalid("request", "The registration details could not be read.");
                }
                var user = store.FindByEmail(fields[0]);
                if (user == null || (string)user["crewId"] != fields[3])
                {
                    return Store.Invalid("email", "No crew member record matches these details.");
                }
                if ((string)user["password"] != null)
                {
                    return Store.Invalid("email", "An account already exists for this email address.");
                }
                if (!Fits(store, fields[1]))
                {
                    return Weak(store);
                }
                user["pendingPassword"] = fields[1];
                store.NewCode(fields[0], "registration");
                return Results.Ok();
            });

            app.MapPost("token/api/user/ValidateRegistrationCode/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*", "*");
                var user = fields == null ? null : store.FindByEmail(fields[0]);
                if (user == null || (string)user["pendingPassword"] == null || !store.UseCode(fields[0], "registration", fields[1]))
                {
                    return Store.Invalid("code", "The registration code is not valid or has expired.");
                }
                user["password"] = (string)user["pendingPassword"];
                user.Remove("pendingPassword");
                return Results.Ok();
            });

            app.MapPost("token/api/user/ForgottenPassword/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*");
                var user = fields == null ? null : store.FindByEmail(fields[0]);
                if (user == null || (string)user["password"] == null)
                {
                    return Store.Invalid("email", "No account exists for this email address.");
                }
                store.NewCode((string)user["email"], "forgottenpassword");
                return Results.Ok();
            });

            app.MapPost("token/api/User/ChangePassword/{**tail}", (string tail) =>
            {
                var fields = Store.Base64Path(tail, "*", "*", "*", "*");
                var user = fields == null ? null : store.FindByEmail(fields[0]);
                if (user == null || (string)user["password"] == null)
                {
                    return Store.Invalid("email", "No account exists for this email address.");
                }
                if (!Fits(store, fields[1]))
                {
                    return Weak(store);
                }
                if (!store.UseCode((string)user["email"], "forgottenpassword", fields[2]))
                {
                    return Store.Invalid("code", "The verification code is not valid or has expired.");
                }
                user["password"] = fields[1];
                store.Revoke(user);
                return Results.Ok();
            });
        }

        /// <summary>True when the password matches the client's password rule.</summary>
        public static bool Fits(Store store, string password) =>
            password != null && Regex.IsMatch(password, (string)store.Data["passwordPolicy"]["RegEx"]);

        public static IResult Weak(Store store) => Store.Invalid("password", (string)store.Data["passwordPolicy"]["Description"]);

        private static IResult Grant(string description) =>
            Results.Json(new { error = "invalid_grant", error_description = description }, statusCode: 400);
    }
}
