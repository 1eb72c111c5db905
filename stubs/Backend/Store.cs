// Part of the backend stand-in for the app's REST servers: the in-memory store, sessions and codes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Everything the backend knows: the seed data as JSON nodes (changed in place by writes), the
    /// issued access and refresh tokens, and the verification codes waiting to be used.
    /// </summary>
    public class Store
    {
        private readonly Dictionary<string, Session> _accessTokens = new Dictionary<string, Session>();
        private readonly Dictionary<string, Session> _refreshTokens = new Dictionary<string, Session>();
        private readonly Dictionary<string, Code> _codes = new Dictionary<string, Code>();

        public Store(string dataFile = null)
        {
            dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            Data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            ResolveDates(Data);
            TokenLifetime = TimeSpan.FromSeconds((int)Data["settings"]["tokenLifetimeSeconds"]);
        }

        /// <summary>The whole data set; `crew` holds one object per crew member.</summary>
        public JsonObject Data { get; }

        /// <summary>Life of a new access token; tests shorten it to see the app refresh.</summary>
        public TimeSpan TokenLifetime { get; set; }

        public IEnumerable<JsonObject> Crew => Data["crew"].AsArray().Select(c => c.AsObject());

        public JsonObject FindByEmail(string email) =>
            Crew.FirstOrDefault(c => string.Equals((string)c["email"], email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>The crew member whose access token the request carries.</summary>
        public static JsonObject User(HttpContext ctx) => (JsonObject)ctx.Items["user"];

        public static bool IsAnonymous(string path)
        {
            var open = new[] { "/token/", "/cms/", "/_test/", "/wf/api/user/validatecrewmemberrecord/",
                "/wf/api/user/iscrewemailaddressvalid/", "/wf/api/content/globalsettings", "/policysign/", "/freshdesk/" };
            return open.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Seed dates are written relative to the day the backend starts ("today", "today+30",
        /// "today-400"), so expiries and assignments stay current; they become ISO dates here, on
        /// the local date that the app on the same machine reads.
        /// </summary>
        private static void ResolveDates(JsonNode node)
        {
            var children = node is JsonObject o ? o.Select(p => (Key: (object)p.Key, p.Value)).ToList()
                : node is JsonArray a ? a.Select((v, i) => (Key: (object)i, Value: v)).ToList() : null;
            foreach (var (key, value) in children ?? new List<(object, JsonNode)>())
            {
                var match = value is JsonValue v && v.TryGetValue(out string text) ? Regex.Match(text, @"^today([+-]\d+)?$") : null;
                if (match != null && match.Success)
                {
                    var date = JsonValue.Create(DateTime.Today.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : 0).ToString("yyyy-MM-ddTHH:mm:ss"));
                    if (key is string name)
                    {
                        node[name] = date;
                    }
                    else
                    {
                        node[(int)key] = date;
                    }
                }
                else if (value != null)
                {
                    ResolveDates(value);
                }
            }
        }

        #region Sessions

        /// <summary>
        /// Finds the user of a live bearer token and keeps it for the request. The schedule and
        /// calendar calls send the token in a header named "Bearer" instead of Authorization.
        /// </summary>
        public bool Authenticate(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            if (string.IsNullOrEmpty(header) && ctx.Request.Headers.TryGetValue("Bearer", out var bearer))
            {
                header = "Bearer " + bearer;
            }
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                || !_accessTokens.TryGetValue(header.Substring(7).Trim(), out var session)
                || session.Expires < DateTime.UtcNow)
            {
                return false;
            }
            ctx.Items["user"] = session.User;
            return true;
        }

        /// <summary>Issues an access token and a refresh token, in the reply shape of the token service.</summary>
        public JsonObject IssueTokens(JsonObject user)
        {
            var access = NewToken();
            var refresh = NewToken();
            _accessTokens[access] = new Session { User = user, Expires = DateTime.UtcNow + TokenLifetime };
            _refreshTokens[refresh] = new Session { User = user, Expires = DateTime.UtcNow.AddDays(14) };
            return new JsonObject
            {
                ["access_token"] = access,
                ["token_type"] = "bearer",
                ["expires_in"] = (int)TokenLifetime.TotalSeconds,
                ["refresh_token"] = refresh
            };
        }

        /// <summary>Trades a live refresh token (used once) for new tokens; null when it is unknown or spent.</summary>
        public JsonObject Refresh(string refreshToken)
        {
            if (refreshToken == null || !_refreshTokens.Remove(refreshToken, out var session) || session.Expires < DateTime.UtcNow)
            {
                return null;
            }
            return IssueTokens(session.User);
        }

        /// <summary>
        /// Ends every session of the user; with refreshOnly, issued access tokens live until they
        /// expire (as self-contained bearer tokens do) but none is refreshed.
        /// </summary>
        public void Revoke(JsonObject user, bool refreshOnly = false)
        {
            foreach (var map in refreshOnly ? new[] { _refreshTokens } : new[] { _accessTokens, _refreshTokens })
            {
                foreach (var key in map.Where(p => p.Value.User == user).Select(p => p.Key).ToList())
                {
                    map.Remove(key);
                }
            }
        }

        private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        #endregion

        #region Verification codes

        /// <summary>
        /// Makes a new six-digit code for the email and purpose (replacing an older one), valid for
        /// the global AccessCodeExpiry minutes. No mail is sent: it is written to the console and
        /// shown at GET _test/codes/{email}.
        /// </summary>
        public string NewCode(string email, string purpose, string subject = null)
        {
            var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            var minutes = (int?)Data["globalSettings"]["AccessCodeExpiry"] ?? 10;
            _codes[Key(email, purpose)] = new Code { Value = code, Purpose = purpose, Subject = subject, Expires = DateTime.UtcNow.AddMinutes(minutes), Issued = DateTime.UtcNow };
            Console.WriteLine($"[backend] {purpose} code for {email}: {code}");
            return code;
        }

        /// <summary>True, and the code is spent, when it is the live code for the email, purpose and subject.</summary>
        public bool UseCode(string email, string purpose, string code, string subject = null)
        {
            var key = Key(email, purpose);
            if (!_codes.TryGetValue(key, out var entry) || entry.Value != code?.Trim() || entry.Subject != subject || entry.Expires < DateTime.UtcNow)
            {
                return false;
            }
            _codes.Remove(key);
            return true;
        }

        /// <summary>The live codes of an email, newest first (for the test-only endpoint).</summary>
        public JsonArray CodesOf(string email) => new JsonArray(_codes
            .Where(p => p.Key.StartsWith(email.Trim().ToLowerInvariant() + "|") && p.Value.Expires >= DateTime.UtcNow)
            .OrderByDescending(p => p.Value.Issued)
            .Select(p => (JsonNode)new JsonObject { ["code"] = p.Value.Value, ["purpose"] = p.Value.Purpose, ["expires"] = p.Value.Expires })
            .ToArray());

        private static string Key(string email, string purpose) => email.Trim().ToLowerInvariant() + "|" + purpose;

        #endregion

        #region Request and reply helpers

        private static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static IResult Json(JsonNode node) => Results.Content(node?.ToJsonString(Plain) ?? "null", "application/json");

        /// <summary>A 400 in the ModelState shape the app's RestSupport reads.</summary>
        public static IResult Invalid(string field, string message) => Results.Json(new
        {
            Message = "The request is invalid.",
            ModelState = new Dictionary<string, string[]> { { field, new[] { message } } }
        }, statusCode: StatusCodes.Status400BadRequest);

        public static IResult NotFound(string what) => Results.Json(new { Message = what + " was not found." }, statusCode: StatusCodes.Status404NotFound);

        /// <summary>A 403 for a request about another crew member than the signed-in one.</summary>
        public static IResult Forbidden() => Results.Json(new { Message = "Not the signed-in crew member." }, statusCode: StatusCodes.Status403Forbidden);

        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body);
            var text = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Reads a JSON value by a case-insensitive property name, as the app's serializer would match it.</summary>
        public static JsonNode Get(JsonNode node, string name) =>
            (node as JsonObject)?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        public static string Str(JsonNode node, string name) => Get(node, name) is JsonValue v ? v.ToString() : null;

        public static DateTime? Date(JsonNode node) => node is JsonValue v && (v.TryGetValue(out DateTime d) || DateTime.TryParse(v.ToString(), out d)) ? d : (DateTime?)null;

        public static string NewId() => Guid.NewGuid().ToString();

        /// <summary>A one-page PDF (Helvetica, A4) with the given lines, for the download endpoints.</summary>
        public static IResult Pdf(string fileName, params string[] lines)
        {
            var text = string.Join(" 0 -18 Td ", lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
            var content = $"BT /F1 12 Tf 50 780 Td {text} ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(content)} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Results.File(Encoding.ASCII.GetBytes(pdf.ToString()), "application/pdf", fileName);
        }

        /// <summary>
        /// Splits a path tail such as "ZW1h/aWw=/MA==" into the decoded Base64 fields the app puts
        /// there. The shape lists "*" for a Base64 field or a literal segment; since Base64 may
        /// itself hold "/", a field may span several segments. Null when the tail does not fit.
        /// </summary>
        public static string[] Base64Path(string tail, params string[] shape)
        {
            var segments = (tail ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            var fields = new List<string>();
            return Fit(segments, 0, shape, 0, fields) ? fields.ToArray() : null;
        }

        private static bool Fit(string[] segments, int s, string[] shape, int f, List<string> fields)
        {
            if (f == shape.Length)
            {
                return s == segments.Length;
            }
            if (shape[f] != "*")
            {
                return s < segments.Length && segments[s] == shape[f] && Fit(segments, s + 1, shape, f + 1, fields);
            }
            for (var end = s + 1; end <= segments.Length; end++)
            {
                var text = Decode(string.Join("/", segments, s, end - s));
                if (text == null)
                {
                    continue;
                }
                fields.Add(text);
                if (Fit(segments, end, shape, f + 1, fields))
                {
                    return true;
                }
                fields.RemoveAt(fields.Count - 1);
            }
            return false;
        }

        public static string Decode(string base64)
        {
            try
            {
                return new UTF8Encoding(false, true).GetString(Convert.FromBase64String(Uri.UnescapeDataString(base64)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        private class Session
        {
            public JsonObject User;
            public DateTime Expires;
        }

        private class Code
        {
            public string Value;
            public string Purpose;
            public string Subject;
            public DateTime Expires;
            public DateTime Issued;
        }
    }
}
