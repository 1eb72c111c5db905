/*
 * Runs the document jobs F1 to F5 on the app MainActivity starts: uploading a document by both
 * flows, reading upload guidelines, and listing and downloading documents and assignment
 * attachments. Newest, Scan and AddPages are public static helpers. AddPages picks photos through
 * the gallery, Newest finds the last stored document of a type, and Scan decodes that document's
 * stored file so its contents can be checked. Checks read both the screen and the crew record in
 * the backend.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs F1-F5 (documents), each done as a user does it on the app started as MainActivity
    /// starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class DocumentJobTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>The crew member's newest document of the type, as the backend holds it.</summary>
        public static JsonObject Newest(JobApp app, string type) => app.Crew()["documents"].AsArray().Last(d => (string)d["DocumentId"] == type).AsObject();

        /// <summary>The text of the stored file the document's scan is.</summary>
        public static string Scan(JobApp app, JsonObject document) =>
            Encoding.ASCII.GetString(Convert.FromBase64String((string)app.Crew()["files"].AsArray().Single(f => (string)f["Id"] == (string)document["FileId"])["Data"]));

        /// <summary>Picks the files in the upload page's gallery and hands them back.</summary>
        public static void AddPages(JobApp app, params string[] names)
        {
            app.Screen.Tap("UploadFromGalleryButton");
            // JobApp.Photo turns each name into a picked photo, and all of them are handed back in
            // one pick.
            app.Screen.File(names.Select(JobApp.Photo).ToArray());
            app.Screen.Tap("DoneButton");
        }

        [Fact]
        public void F1_UploadADocument()
        {
            _app.LogIn();
            Screen.Tap("UploadIconGrid");
            Screen.Pick("DocumentTypePicker", "Passport");
            Screen.Type("DocumentNumberEntry", "925114477");
            Screen.Type("IssuedDateEntry", "02/03/2024");
            Screen.Type("ExpiryDateEntry", $"{DateTime.Today.AddYears(8):dd/MM/yyyy}");
            Screen.Type("IssuedPlaceEntry", "London");
            Screen.Tap("SubmitButton");
            // Submitting with no attachment is refused before anything is sent.
            Assert.Equal("Please Add Attachment(s)", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Tap("AddAttachmentButton");
            AddPages(_app, "photo-page.png", "visa-page.png");
            Assert.Contains("\"visa-page.png\"", Screen.Describe());
            Screen.Tap("SubmitButton");

            Assert.IsType<DocUploadStatusPage>(_app.Page);
            var passport = Newest(_app, "PASS");
            // Country was not entered on screen but is stored as GBR, and the new document starts
            // in the Validating status.
            Assert.Equal(("925114477", "GBR", "London", "Validating"), ((string)passport["Number"], (string)passport["Country"], (string)passport["IssuePlace"], (string)passport["Status"]));
            // The two picked images are stored as one file beginning with %PDF.
            Assert.StartsWith("%PDF", Scan(_app, passport));
            // The earlier document moves to archivedDocuments as DOC-1.
            Assert.Equal("DOC-1", (string)_app.Crew()["archivedDocuments"][0]["Id"]);
        }

        [Fact]
        public void F2_UploadADocumentOlderFlow()
        {
            _app.LogIn();
            _app.Push("DocUploadMetaDataPage", "SEAM");
            Assert.Contains("DocumentTypeName: \"Seaman's book\"", Screen.Describe());
            Screen.Type("DocumentNumberEntry", "SB-40917");
            Screen.Tap("SubmitButton");
            // A missing issue date is refused before the pages are asked for.
            Assert.Equal(SeafarerResources.ValidIssueDate, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("IssuedDateEntry", "10/04/2023");
            Screen.Type("ExpiryDateEntry", $"{DateTime.Today.AddYears(8):dd/MM/yyyy}");
            Screen.Tap("SubmitButton");

            // In this flow pages are added after the metadata and land on the list page, where
            // Done uploads them.
            AddPages(_app, "details-page.png");
            Assert.IsType<DocUploadListPage>(_app.Page);
            Screen.Tap("DoneButton");

            Assert.IsType<DocUploadStatusPage>(_app.Page);
            var book = Newest(_app, "SEAM");
            Assert.Equal("SB-40917", (string)book["Number"]);
            Assert.StartsWith("%PDF", Scan(_app, book));
        }

        [Fact]
        public void F3_ViewDocumentUploadGuidelines()
        {
            _app.LogIn();
            _app.Push("DocGuidlinesContainerPage", "PASS");
            // The guidelines text follows the document type passed as parameter PASS.
            Assert.Contains("Guidelines: \"Scan the photo page in colour, all four corners showing.\"", Screen.Describe());
            Screen.Tap("CloseIcon");
            Screen.Tap("Upload");

            Assert.IsType<DocumentMetaDataPage>(_app.Page);
            // Upload from the guidelines leads to the metadata page that has an issued-place
            // field.
            Assert.Contains("entry IssuedPlaceEntry", Screen.Describe());
        }

        [Fact]
        public void F4_ViewAndDownloadMyDocuments()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("DocumentsRow");
            Assert.IsType<MyDocumentsPage>(_app.Page);
            Assert.Null(_app.Alert);
            Assert.Contains("list DetailsList: 3 items", Screen.Describe());

            // Downloads the third document, and the status text confirms it.
            Screen.Item("DetailsList", 3, "Download");
            Assert.Contains($"StatusText: \"{SeafarerResources.DownloadSuccessfull}\"", Screen.Describe());
            Screen.Tap("Okay");
            Screen.Tap("#3");
            Screen.Tap(SeafarerResources.Expiring);
            // Filtering on Expiring leaves only the medical certificate.
            Screen.Tap("Apply");

            var page = Screen.Describe();
            Assert.Contains("list DetailsList: 1 items", page);
            Assert.Contains("Medical certificate | Country: GBR", page);
        }

        [Fact]
        public void F5_ViewAndDownloadAssignmentAttachments()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("ServiceHistoryRow");
            // The count in parentheses is part of the button text, so the tap names it exactly.
            Screen.Item("DetailsList", 1, "View Document (1)");
            Assert.IsType<DocumentAndCertPage>(_app.Page);
            Assert.Contains("Sea service testimonial from Northern Star", Screen.Describe());

            Screen.Item("DetailsList", 1, "Download");
            // Downloading asks for confirmation first.
            Screen.Answer("Yes");

            Assert.Contains("Sea%20service%20testimonial.pdf (application/pdf)", Screen.Describe());
            // The backend stamps download and read times on attachment ATD-3, and only their UTC
            // date is compared.
            var attachment = _app.Crew()["attachments"].AsArray().Single(a => (string)a["ATD_ID"] == "ATD-3");
            Assert.Equal(DateTime.UtcNow.Date, ((DateTime)attachment["ATD_LastDownloadBySF"]).Date);
            Assert.Equal(DateTime.UtcNow.Date, ((DateTime)attachment["ATD_ReadBySF"]).Date);
        }
    }
}
