// Part of the backend stand-in for the app's REST servers: the helpdesk portal's single sign-on (freshdesk/).
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The sign-on link the contact pages open to raise a ticket: its hash is the HMAC-MD5 of name, secret, email
    /// and timestamp keyed with the shared secret (empty, as the app holds it). A valid link for a known crew member
    /// opens their portal page; any other gets 401.
    /// </summary>
    public static class FreshdeskEndpoints
    {
        private const string Secret = "";

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("freshdesk/login/sso", (string name, string email, string timestamp, string hash) =>
            {
                using var hmac = new HMACMD5(Encoding.UTF8.GetBytes(Secret));
                var expected = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(name + Secret + email + timestamp)));
                if (store.FindByEmail(email) == null || !string.Equals(hash, expected, StringComparison.OrdinalIgnoreCase))
                {
                    return Results.Content("<html><body><h1>Sign-in failed</h1></body></html>", "text/html", statusCode: StatusCodes.Status401Unauthorized);
                }
                return Results.Content($"<html><body><h1>Support portal</h1><p>Signed in as {WebUtility.HtmlEncode(name)} ({WebUtility.HtmlEncode(email)}). Raise a ticket or follow your open ones here.</p></body></html>", "text/html");
            });
        }
    }
}
