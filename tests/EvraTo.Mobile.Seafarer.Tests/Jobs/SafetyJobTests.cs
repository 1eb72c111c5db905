/*
 * Runs the safety observation jobs: reporting an observation, viewing and cancelling it, and
 * answering the pre-check questions. FillReport fills the multi-step form up to the photo and
 * leaves the caller to tap SubmitButton. Report reads the newest report the backend holds for the
 * default account, so the asserts check what was actually sent. Each test logs in on its own new
 * app and backend.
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
    /// Jobs H1-H3 (safety observations), each done as a user does it on the app started as
    /// MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class SafetyJobTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>Fills the report form up to its last step: seen on a vessel, with a photo.</summary>
        internal static void FillReport(JobApp app, string observation)
        {
            var screen = app.Screen;
            // Step one takes the kind of observation, the vessel, whether work stopped and a rule;
            // NextButton moves on to the text step.
            screen.Tap("Unsafe act");
            screen.Toggle("VesselCheckBox");
            screen.Pick("VesselPicker", "Atlantic Dawn");
            screen.Toggle("WorkStoppedYes");
            screen.Tap("Working at height");
            screen.Tap("NextButton");
            // Step two takes the three free-text answers.
            screen.Type("ObservationEditor", observation);
            screen.Type("ActionEditor", "Area roped off");
            screen.Type("HelpEditor", "New bolts for the grating");
            screen.Tap("NextButton");
            // Step three takes a PNG photo from the gallery, and the form is left there without
            // being submitted.
            screen.Tap("UploadFromGalleryButton");
            screen.File(JobApp.Photo("photo.png"));
        }

        /// <summary>
        /// Takes the last entry of safetyReports as the newest; the cast throws when that entry is
        /// not an object.
        /// </summary>
        private JsonObject Report() => (JsonObject)_app.Crew()["safetyReports"].AsArray().Last();

        [Fact]
        public void H1_ReportASafetyObservation()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            Screen.Tap("Submit safety observation");
            // Next with nothing chosen is refused with an alert before any step is filled.
            Screen.Tap("NextButton");
            Assert.Equal("please select What did you observe ?", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            FillReport(_app, "Loose grating near hatch 3");
            Screen.Tap("SubmitButton");

            Assert.Contains($"\"{SeafarerResources.SafetyConcernSuccessMsg}\"", Screen.Describe());
            var report = Report();
            Assert.Equal("Loose grating near hatch 3", (string)report["Observation"]);
            Assert.Equal("Atlantic Dawn", (string)report["VesselName"]);
            // The chosen rule is expected to reach the backend as SR2.
            Assert.Equal("SR2", (string)report["Rules"][0]["Id"]);
            // The attachment is found by Id among the backend's files; although a PNG was picked,
            // the stored file must begin with %PDF, which is checked on its first four decoded
            // bytes.
            var file = _app.Crew()["files"].AsArray().Single(f => (string)f["Id"] == (string)report["Attachment"]["Id"]);
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)file["Data"]), 0, 4));
        }

        [Fact]
        public void H2_ViewMySafetyReportItsPhotosAndCancelIt()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            Screen.Tap("Submit safety observation");
            FillReport(_app, "Oil on the engine room ladder");
            Screen.Tap("SubmitButton");
            Screen.Tap("Okay");
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            // The report list shows the new report by its vessel name.
            Assert.Contains("Atlantic Dawn | ", Screen.Describe());

            Screen.Tap("Atlantic Dawn");
            Assert.IsType<SafetyIncidentDetailsPage>(_app.Page);
            Assert.Contains("label Observation: \"Oil on the engine room ladder\"", Screen.Describe());
            Screen.Tap("ViewAttachmentButton");
            // The attachment opens as a PDF under the file name the backend holds.
            Assert.Contains((string)Report()["Attachment"]["Filename"] + " (application/pdf)", Screen.Describe());
            // With the network off, the cancel must not report success; once the network is back
            // on, the same cancel succeeds and the backend status becomes Cancelled.
            Screen.Network(false);
            Screen.Tap("CancelSafetyIncidentButton");
            Screen.Answer("Yes");
            Assert.DoesNotContain("\"Canceled Reported Safety observation\"", Screen.Describe());
            Screen.Network(true);
            Screen.Tap("CancelSafetyIncidentButton");
            Screen.Answer("Yes");
            Assert.Contains("\"Canceled Reported Safety observation\"", Screen.Describe());

            Assert.Equal("Cancelled", (string)Report()["Status"]["Name"]);
        }

        [Fact]
        public void H3_AnswerTheSafetyPreCheckQuestions()
        {
            _app.LogIn();
            _app.Push("ReportSafetyQuestionPage", "1");
            Assert.IsType<ReportSafetyQuestionPage>(_app.Page);
            // At first only the first question shows.
            Assert.DoesNotContain("QuestionTwo", Screen.Describe());

            // Answering No, No and then Yes is expected to lead on to the report form.
            Screen.Tap("StepOneNo");
            Screen.Tap("StepTwoNo");
            Screen.Tap("StepThreeYes");

            Assert.IsType<ReportSafetyConcernPage>(_app.Page);
        }
    }
}
