/*
 * Checks the rules behind document uploads on the started app: the PDF size limit, adding a scan
 * to an existing record, vaccine dose dates, reloading the document list, and types that need no
 * scan. Each test edits backend reference data or the crew record as needed, drives the screens,
 * then reads the crew's documents and files back from the backend. UploadPassport fills a complete
 * passport upload with one attached page.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the document jobs rest on, on the app started as MainActivity starts it, against
    /// the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class DocumentRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>
        /// Finds the crew document with the given Id. Single throws when none or more than one
        /// match, which fails the test.
        /// </summary>
        private JsonObject Document(string id) => _app.Crew()["documents"].AsArray().Single(d => (string)d["Id"] == id).AsObject();

        private void UploadPassport()
        {
            Screen.Tap("UploadIconGrid");
            Screen.Pick("DocumentTypePicker", "Passport");
            Screen.Type("DocumentNumberEntry", "925114477");
            Screen.Type("IssuedDateEntry", "02/03/2024");
            // An expiry counted from today stays in the future on any day the test runs.
            Screen.Type("ExpiryDateEntry", $"{DateTime.Today.AddYears(8):dd/MM/yyyy}");
            Screen.Type("IssuedPlaceEntry", "London");
            Screen.Tap("AddAttachmentButton");
            DocumentJobTests.AddPages(_app, "photo-page.png");
            Screen.Tap("SubmitButton");
        }

        [Fact]
        public void AScanOverThePdfSizeLimitIsNotUploaded()
        {
            // A limit of 100 on the first allowed extension is too small for the passport PDF. The
            // alert shows that limit as 0 mb, no files reach the backend, and the newest passport
            // is still DOC-1.
            _app.Backend.Store.Data["reference"]["allowedExtensions"][0]["CteMaxUploadSize"] = 100;
            _app.LogIn();

            UploadPassport();

            Assert.Equal("Selected file size should be smaller or equal to 0 mb please try again", _app.Alert);
            Assert.Null(_app.Crew()["files"]);
            Assert.Equal("DOC-1", (string)DocumentJobTests.Newest(_app, "PASS")["Id"]);
        }

        [Fact]
        public void AMissingScanIsAddedToItsRecord()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("DocumentsRow");
            // Row 1 of DetailsList is the second document, DOC-3 here. Its Upload opens the form
            // without a type picker, since the record already has a type.
            Screen.Item("DetailsList", 1, "Upload");
            Assert.DoesNotContain("DocumentTypePicker", Screen.Describe());
            Screen.Tap("AddAttachmentButton");
            DocumentJobTests.AddPages(_app, "certificate.png");

            Screen.Tap("SubmitMissingAttachmentButton");

            Assert.IsType<DocUploadStatusPage>(_app.Page);
            var training = Document("DOC-3");
            Assert.True((bool)training["HasScan"]);
            Assert.StartsWith("%PDF", DocumentJobTests.Scan(_app, training));
            // The scan, a PDF beginning with "%PDF", is added to DOC-3. The count stays at 3, so
            // no new record is made.
            Assert.Equal(3, _app.Crew()["documents"].AsArray().Count);
        }

        [Fact]
        public void AFirstDoseNeedsItsDateInTheOlderFlow()
        {
            _app.LogIn();
            // Pushing DocUploadMetaDataPage for CVAC opens the older vaccine flow directly. A
            // first dose there needs the dose date as well as the completion date.
            _app.Push("DocUploadMetaDataPage", "CVAC");
            Screen.Pick("VaccineProviderPicker", "Pfizer-BioNTech");
            Screen.Pick("VaccineTypePicker", "First dose");
            Screen.Type("VaccineCompletedOnEntry", "20/09/2021");
            Screen.Tap("SubmitVaccineButton");
            Assert.Equal("Enter first vaccine dose date", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Type("VaccineDateEntry", "23/08/2021");
            Screen.Tap("SubmitVaccineButton");
            Assert.IsType<ExpiringCertsUploadPage>(_app.Page);
        }

        [Fact]
        public void AVaccineRecordKeepsItsDosesInOrder()
        {
            _app.LogIn();
            Screen.Tap("UploadIconGrid");
            Screen.Pick("DocumentTypePicker", "COVID-19 vaccine");
            Screen.Pick("VaccineProviderPicker", "Pfizer-BioNTech");
            Screen.Pick("VaccineTypePicker", "First dose");
            Screen.Type("VaccineCompletedOnEntry", "20/09/2021");
            Screen.Type("VaccineDateEntry", "20/10/2021");
            Screen.Tap("AddAttachmentButton");
            DocumentJobTests.AddPages(_app, "vaccination-card.png");
            Screen.Tap("SubmitButton");
            // A first dose on 20/10/2021 after completion on 20/09/2021 is refused. Setting the
            // dose to 23/08/2021 puts it first, and the upload goes through.
            Assert.Equal("Vaccine completion Date should be greater then first dose Date", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Type("VaccineDateEntry", "23/08/2021");
            Screen.Tap("SubmitButton");

            Assert.IsType<DocUploadStatusPage>(_app.Page);
            var vaccine = DocumentJobTests.Newest(_app, "CVAC")["CovidVaccine"];
            // The saved record holds id 1 for Pfizer-BioNTech and id 1 for First dose, with the
            // dose date before the completion date.
            Assert.Equal((1, 1, new DateTime(2021, 8, 23), new DateTime(2021, 9, 20)),
                ((int)vaccine["ProviderId"], (int)vaccine["TypeId"], (DateTime)vaccine["VaccineDate"], (DateTime)vaccine["VaccineCompletedOn"]));
        }

        [Fact]
        public void AnEmptiedDocumentListShowsNoDocuments()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("DocumentsRow");
            Assert.Contains("list DetailsList: 3 items", Screen.Describe());
            Screen.Tap("ProfileIconGrid");
            // Clearing the crew's documents in the backend between two visits takes the list from
            // 3 items to 0, so the page reloads the list on each visit.
            _app.Crew()["documents"].AsArray().Clear();

            Screen.Tap("DocumentsRow");

            Assert.Contains("list DetailsList: 0 items", Screen.Describe());
        }

        [Fact]
        public void AVaccineRecordWhoseTypeNeedsNoScanIsSavedWithoutOne()
        {
            // With DocRequiresScan off for CVAC, submitting with no attachment is accepted, and
            // the record has HasScan set to false.
            _app.Backend.Store.Data["reference"]["documentTypes"].AsArray().Single(t => (string)t["Id"] == "CVAC")["DocRequiresScan"] = false;
            _app.LogIn();
            Screen.Tap("UploadIconGrid");
            Screen.Pick("DocumentTypePicker", "COVID-19 vaccine");
            Screen.Pick("VaccineProviderPicker", "Janssen");
            Screen.Pick("VaccineTypePicker", "First dose");
            Screen.Type("VaccineCompletedOnEntry", "20/09/2021");
            Screen.Tap("SubmitButton");

            Assert.IsType<DocUploadStatusPage>(_app.Page);
            Assert.False((bool)DocumentJobTests.Newest(_app, "CVAC")["HasScan"]);
        }
    }
}
