// Part of the backend stand-in for the app's REST servers: the crew member's attachments and files (wf/api/crew, doc/, docatt/).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// Attachments the office shares with the crew member (certificates, contracts, letters, each
    /// tied to a service by its ServiceId) and the files behind them.
    /// </summary>
    public static class DocumentEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/Crew/attachmentdetails", (HttpContext ctx) => Attachments(Store.User(ctx), a => true));
            app.MapGet("wf/api/Crew/attachmentdetails/{**tail}", (HttpContext ctx, string tail) =>
            {
                var serviceId = Store.Base64Path(tail, "*")?[0];
                return serviceId == null ? Store.NotFound("The service") : Attachments(Store.User(ctx), a => (string)a["ServiceId"] == serviceId);
            });
            app.MapPost("wf/api/Crew/attachmentdetails/Id", async Task<IResult> (HttpContext ctx) =>
            {
                var ids = (await Store.Body(ctx) as JsonArray)?.Select(i => i?.ToString().Trim()).ToList() ?? new List<string>();
                return Attachments(Store.User(ctx), a => ids.Contains((string)a["ATD_ID"]));
            });
            app.MapPost("wf/api/crew/updateattachmentreaddate", async Task<IResult> (HttpContext ctx) => Stamp(Store.User(ctx), await Store.Body(ctx), true));
            app.MapPost("wf/api/crew/updateattachmentdownloaddate", async Task<IResult> (HttpContext ctx) => Stamp(Store.User(ctx), await Store.Body(ctx), false));

            // An attachment's file, by its Base64-encoded file id.
            app.MapGet("wf/api/crew/attachment/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                return File(Store.User(ctx), id) ?? Store.NotFound("The attachment");
            });
        }

        private static IResult Attachments(JsonObject user, Func<JsonObject, bool> which) =>
            Store.Json(new JsonArray(CrewEndpoints.List(user, "attachments").Where(which).Select(a => a.DeepClone()).ToArray()));

        /// <summary>Records when the crew member read or downloaded an attachment (the first download and the latest).</summary>
        private static IResult Stamp(JsonObject user, JsonNode body, bool read)
        {
            var attachment = CrewEndpoints.List(user, "attachments").FirstOrDefault(a => (string)a["ATD_ID"] == Store.Str(body, "ATD_ID"));
            if (attachment == null)
            {
                return Store.Json(false);
            }
            if (read)
            {
                attachment["ATD_ReadBySF"] = DateTime.UtcNow;
            }
            else
            {
                attachment["ATD_DownloadBySF"] ??= DateTime.UtcNow;
                attachment["ATD_LastDownloadBySF"] = DateTime.UtcNow;
            }
            return Store.Json(true);
        }

        /// <summary>
        /// A file the crew member holds: one stored under "files" (uploaded, with its bytes), else
        /// a record anywhere in their data that names it by ETT_ID, drawn as a one-page PDF of
        /// that record's name and description. Null when there is none.
        /// </summary>
        public static IResult File(JsonObject user, string id)
        {
            var stored = CrewEndpoints.List(user, "files").FirstOrDefault(f => id != null && (string)f["Id"] == id);
            if (stored != null)
            {
                return Results.File(Convert.FromBase64String((string)stored["Data"]), (string)stored["ContentType"] ?? "application/octet-stream", (string)stored["FileName"]);
            }
            var record = Records(user).FirstOrDefault(r => id != null && (string)Store.Get(r, "ETT_ID") == id);
            if (record == null)
            {
                return null;
            }
            var name = Store.Str(record, "ETT_FileName") ?? id + ".pdf";
            return Store.Pdf(name, Store.Str(record, "ETT_Desc") ?? name, Store.Str(record, "ATD_Notes") ?? "", $"Crew member {(string)user["crewId"]}");
        }

        /// <summary>Keeps an uploaded file under the crew member's "files"; returns its new id.</summary>
        public static string AddFile(JsonObject user, string fileName, string contentType, byte[] data)
        {
            if (user["files"] is not JsonArray files)
            {
                user["files"] = files = new JsonArray();
            }
            var id = Store.NewId();
            files.Add(new JsonObject { ["Id"] = id, ["FileName"] = fileName, ["ContentType"] = contentType, ["Data"] = Convert.ToBase64String(data) });
            return id;
        }

        private static IEnumerable<JsonObject> Records(JsonNode node) => node switch
        {
            JsonObject o => new[] { o }.Concat(o.SelectMany(p => Records(p.Value))),
            JsonArray a => a.SelectMany(Records),
            _ => Enumerable.Empty<JsonObject>()
        };
    }
}
