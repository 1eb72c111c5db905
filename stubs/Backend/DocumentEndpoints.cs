// Part of the backend stand-in for the app's REST servers: the crew member's documents, attachments and files (wf/api/crew, wf/api/document, doc/, docatt/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SeafarerBackend
{
    /// <summary>
    /// The crew member's documents (records of a document type, each with its scan once uploaded),
    /// the attachments the office shares with them (certificates, contracts, letters, each tied to
    /// a service by its ServiceId) and the files behind both.
    /// </summary>
    public static class DocumentEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("wf/api/Crew/attachmentdetails", (HttpContext ctx) => Attachments(Store.User(ctx), a => true));
            app.MapGet("wf/api/Crew/attachmentdetails/{**tail}", (HttpContext ctx, string tail) =>
            {
                // A planned assignment's page sends its set id, the sea service history its service record's id.
                var id = Store.Base64Path(tail, "*")?[0];
                var user = Store.User(ctx);
                var serviceId = (string)CrewEndpoints.Assignment(user, id)?["ServiceId"] ?? id;
                return serviceId == null ? Store.NotFound("The service") : Attachments(user, a => (string)a["ServiceId"] == serviceId);
            });
            app.MapPost("wf/api/Crew/attachmentdetails/Id", async Task<IResult> (HttpContext ctx) =>
            {
                var ids = (await Store.Body(ctx) as JsonArray)?.Select(i => i?.ToString().Trim()).ToList() ?? new List<string>();
                return Attachments(Store.User(ctx), a => ids.Contains((string)a["ATD_ID"]));
            });
            app.MapPost("wf/api/crew/updateattachmentreaddate", async Task<IResult> (HttpContext ctx) => Stamp(Store.User(ctx), await Store.Body(ctx), true));
            app.MapPost("wf/api/crew/updateattachmentdownloaddate", async Task<IResult> (HttpContext ctx) => Stamp(Store.User(ctx), await Store.Body(ctx), false));

            // Document types, the fields each asks for, and the files the attachment service takes.
            app.MapGet("doc/api/document/getcrewdocumentmasterlist/{all}", () => Store.Json(new JsonArray(Types(store)
                .Select(t => (JsonNode)new JsonObject { ["Id"] = (string)t["Id"], ["Name"] = (string)t["Name"] }).ToArray())));
            app.MapGet("doc/api/document/getdocumentattribute/{type}", (string type) => Type(store, type) is JsonObject t ? Store.Json(t.DeepClone()) : Store.NotFound("The document type"));
            app.MapGet("wf/api/crew/crewdocumentuploadnationality", (HttpContext ctx) => Store.Json(new JsonObject { ["Country"] = (string)Store.User(ctx)["profile"]["NationalityId"] }));
            app.MapGet("docatt/api/Document/V1/GetAllowedExtension", (string etxId, string tableName) => Store.Json(new JsonArray(Extensions(store, etxId, tableName).Select(e => e.DeepClone()).ToArray())));

            // A new document record, with its file when the request carries one (no scan needed, or a vaccine record).
            app.MapPost("wf/api/document/crewdocument", async Task<IResult> (HttpContext ctx) => Created(store, Store.User(ctx), await Store.Body(ctx)));
            app.MapPost("doc/api/upload/crewdocument/record", async Task<IResult> (HttpContext ctx) => Created(store, Store.User(ctx), await Store.Body(ctx)));
            app.MapPost("doc/api/upload/crewdocument/vaccine", async Task<IResult> (HttpContext ctx) => Created(store, Store.User(ctx), await Store.Body(ctx)));
            // A file for a record that has none yet (the older upload flow).
            app.MapPost("doc/api/upload/crewdocument/attachment", async Task<IResult> (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var body = await Store.Body(ctx);
                var document = Document(user, Store.Str(body, "CrewDocumentRecordId"));
                var data = Store.Str(body, "Base64FileContent");
                if (document == null || string.IsNullOrEmpty(data))
                {
                    return Store.Json(new JsonObject { ["OperationSuccess"] = false, ["ErrorMessage"] = document == null ? "The document record was not found." : "The file is empty." });
                }
                Attach(user, document, Store.Str(body, "FileName"), "application/pdf", Convert.FromBase64String(data));
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["Content"] = new JsonObject { ["CrewDocId"] = (string)document["Id"], ["EttID"] = (string)document["FileId"] } });
            });
            // The scan of a record, as a file of a type and size the attachment service takes.
            app.MapPost("docatt/api/Document/V1/UploadDocumentV2", async Task<IResult> (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var form = await ctx.Request.ReadFormAsync();
                var file = form.Files["FileDetails"];
                var details = JsonNode.Parse(form["CloudDetailsData"].ToString() is { Length: > 0 } text ? text : "{}");
                var document = Document(user, Store.Str(details, "MatchedId"));
                var extension = Extensions(store, Store.Str(details, "EtxId"), Store.Str(details, "EtxTableName"))
                    .FirstOrDefault(e => string.Equals((string)e["DetExtension"], Path.GetExtension(file?.FileName ?? ""), StringComparison.OrdinalIgnoreCase));
                var error = document == null ? "The document record was not found."
                    : file == null || file.Length == 0 ? "No file was sent."
                    : extension == null ? $"Files of type {Path.GetExtension(file.FileName)} are not accepted."
                    : file.Length > ((int?)extension["CteMaxUploadSize"] ?? 0) ? $"The file is larger than {(int?)extension["CteMaxUploadSize"] / 1024 / 1024} MB." : null;
                if (error != null)
                {
                    return Store.Json(new JsonObject { ["OperationSuccess"] = false, ["ErrorMessage"] = error });
                }
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                var id = Attach(user, document, file.FileName, file.ContentType ?? "application/pdf", bytes.ToArray());
                return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["Identifier"] = id });
            });
            app.MapPost("docatt/api/Document/V1/UpdateDocumentMetadata", async Task<IResult> (HttpContext ctx) =>
            {
                var body = await Store.Body(ctx);
                var ids = (Store.Get(body, "EttIds") as JsonArray)?.Select(i => (string)i).ToList() ?? new List<string>();
                var files = CrewEndpoints.List(Store.User(ctx), "files").Where(f => ids.Contains((string)f["Id"])).ToList();
                files.ForEach(f => f["CloudUploadStatus"] = Store.Get(body, "CloudUploadStatus")?.DeepClone());
                return Store.Json(files.Count > 0);
            });
            // A record whose file never arrived is taken back; an older record of the same type and country gives way to the new one.
            app.MapPost("wf/api/document/deletecrewdocument/{id}", (HttpContext ctx, string id) =>
            {
                var removed = (Store.User(ctx)["documents"] as JsonArray)?.Remove(Document(Store.User(ctx), id)) == true;
                return Store.Json(new JsonObject { ["OperationSuccess"] = removed, ["RecordsAffected"] = removed ? 1 : 0, ["Result"] = removed });
            });
            app.MapPost("wf/api/document/archivecrewdocument", async Task<IResult> (HttpContext ctx) =>
            {
                var user = Store.User(ctx);
                var body = await Store.Body(ctx);
                var same = CrewEndpoints.List(user, "documents").Where(d => (string)d["DocumentId"] == Store.Str(body, "DocId") && (string)d["Country"] == Store.Str(body, "CountryId"))
                    .OrderBy(d => Store.Date(d["UploadedOn"]) ?? DateTime.MinValue).ToList();
                foreach (var older in same.Take(same.Count - 1))
                {
                    user["documents"].AsArray().Remove(older);
                    ProfileEndpoints.Part(user, "archivedDocuments", true).AsArray().Add(older);
                }
                return Store.Json(same.Count > 1);
            });

            // The crew member's documents as the documents page lists them, and a document's scan by its file name.
            app.MapGet("wf/api/crew/documents", (HttpContext ctx) => Store.Json(new JsonArray(CrewEndpoints.List(Store.User(ctx), "documents").Select(d => (JsonNode)new JsonObject
            {
                ["DocID"] = (string)d["DocumentId"],
                ["CrewDocumentId"] = (string)d["Id"],
                ["DocumentName"] = (string)d["Name"],
                ["CountryIssue"] = (string)d["Country"],
                ["IssueDate"] = d["IssueDate"]?.DeepClone(),
                ["ExpiryDate"] = d["ExpiryDate"]?.DeepClone(),
                ["ExpiringStatus"] = Expiry(d),
                ["ValidationStatus"] = (bool?)d["HasScan"] != true ? "MISSINGSCAN" : (string)d["Status"] == "Validating" ? "Awaiting" : (string)d["Status"],
                ["Filename"] = (bool?)d["HasScan"] == true ? (string)d["Filename"] : null,
                ["FileExtension"] = (bool?)d["HasScan"] == true ? Path.GetExtension((string)d["Filename"] ?? "") : null,
                ["IsMissingScan"] = (bool?)d["HasScan"] != true,
                ["TaskId"] = (string)d["TaskId"]
            }).ToArray())));
            app.MapGet("wf/api/crew/document/{**tail}", (HttpContext ctx, string tail) =>
            {
                var user = Store.User(ctx);
                var name = Store.Base64Path(tail, "*")?[0];
                var document = CrewEndpoints.List(user, "documents").FirstOrDefault(d => name != null && (string)d["Filename"] == name && (bool?)d["HasScan"] == true);
                return document == null ? Store.NotFound("The document")
                    : document["FileId"] != null ? File(user, (string)document["FileId"])
                    : Store.Pdf(name, (string)document["Name"], $"Number {(string)document["Number"]}", $"Issued by {(string)document["Country"]}", $"Valid until {Store.Date(document["ExpiryDate"]):dd MMM yyyy}");
            });

            // An attachment's file, by its Base64-encoded file id.
            app.MapGet("wf/api/crew/attachment/{**tail}", (HttpContext ctx, string tail) =>
            {
                var id = Store.Base64Path(tail, "*")?[0];
                return File(Store.User(ctx), id) ?? Store.NotFound("The attachment");
            });
        }

        private static IEnumerable<JsonObject> Types(Store store) => store.Data["reference"]["documentTypes"].AsArray().Select(t => t.AsObject());

        private static JsonObject Type(Store store, string id) => Types(store).FirstOrDefault(t => (string)t["Id"] == id);

        private static IEnumerable<JsonObject> Extensions(Store store, string etxId, string tableName) => store.Data["reference"]["allowedExtensions"].AsArray()
            .Select(e => e.AsObject()).Where(e => (string)e["EtxId"] == etxId && (string)e["TableName"] == tableName);

        private static JsonObject Document(JsonObject user, string id) => CrewEndpoints.List(user, "documents").FirstOrDefault(d => id != null && (string)d["Id"] == id);

        /// <summary>"Expired" before today, "Expiring" within 90 days, else null: the counts on the home page and the documents page's filter.</summary>
        public static string Expiry(JsonObject document)
        {
            var today = DateTime.Today;
            var expiry = Store.Date(document["ExpiryDate"]);
            return expiry < today ? "Expired" : expiry <= today.AddDays(90) ? "Expiring" : null;
        }

        /// <summary>
        /// A new record of a known type with the fields its type asks for, awaiting validation;
        /// its file is kept when the request carries one (Base64FileContent).
        /// </summary>
        private static IResult Created(Store store, JsonObject user, JsonNode body)
        {
            var type = Type(store, Store.Str(body, "DocumentTypeId"));
            var expiry = Store.Date(Store.Get(body, "ExpiryDate"));
            var error = type == null ? "The document type was not found."
                : (int?)type["DocRequiresNumber"] == 1 && string.IsNullOrWhiteSpace(Store.Str(body, "DocumentNumber")) ? $"The {(string)type["Name"]} number is missing."
                : (bool?)type["DocRequiresCountry"] == true && string.IsNullOrWhiteSpace(Store.Str(body, "CountryId")) ? "The issuing country is missing."
                : (bool?)type["DocValidationCheckExpiry"] == true && !(expiry > DateTime.Today) ? "The document has expired." : null;
            if (error != null)
            {
                return Store.Json(new JsonObject { ["OperationSuccess"] = false, ["ErrorMessage"] = error });
            }
            var document = new JsonObject
            {
                ["Id"] = Store.NewId(),
                ["DocumentId"] = (string)type["Id"],
                ["Name"] = (string)type["Name"],
                ["Number"] = Store.Str(body, "DocumentNumber"),
                ["IssueDate"] = Store.Get(body, "IssueDate")?.DeepClone(),
                ["ExpiryDate"] = Store.Get(body, "ExpiryDate")?.DeepClone(),
                ["Country"] = Store.Str(body, "CountryId"),
                ["IssuePlace"] = Store.Str(body, "IssuePlace"),
                ["IssuedBy"] = Store.Str(body, "IssuedBy"),
                ["CovidVaccine"] = Store.Get(body, "CovidVaccine")?.DeepClone(),
                ["TaskId"] = Store.Str(body, "TaskId"),
                ["Status"] = "Validating",
                ["HasScan"] = false,
                ["UploadedOn"] = DateTime.UtcNow
            };
            ProfileEndpoints.Part(user, "documents", true).AsArray().Add(document);
            if (Store.Str(body, "Base64FileContent") is string data)
            {
                Attach(user, document, Store.Str(body, "FileName"), "application/pdf", Convert.FromBase64String(data));
            }
            return Store.Json(new JsonObject { ["OperationSuccess"] = true, ["Content"] = new JsonObject { ["CrewDocId"] = (string)document["Id"], ["EttID"] = (string)document["FileId"], ["TaskId"] = (string)document["TaskId"] } });
        }

        /// <summary>Keeps the file as the record's scan; returns the file's id.</summary>
        private static string Attach(JsonObject user, JsonObject document, string fileName, string contentType, byte[] data)
        {
            var id = AddFile(user, fileName, contentType, data);
            document["FileId"] = id;
            document["Filename"] = fileName;
            document["HasScan"] = true;
            return id;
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
            var id = Store.NewId();
            ProfileEndpoints.Part(user, "files", true).AsArray().Add(new JsonObject { ["Id"] = id, ["FileName"] = fileName, ["ContentType"] = contentType, ["Data"] = Convert.ToBase64String(data) });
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
