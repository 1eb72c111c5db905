/*
 * Exercises the safety-report rules through the UI of a fresh JobApp per test. Each test taps,
 * types and answers alerts on the screen, then checks the backend crew's "safetyReports" array or
 * the app's local incident store. One test switches the network off, so Dispose turns it back on
 * before releasing the app. OpenReportForm is the shared route to the report form; it answers the
 * "Information" alert only when one is showing.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the safety jobs rest on, on the app started as MainActivity starts it, against the
    /// backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class SafetyRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            // The network is restored while the app's screen still exists, so a test that fails
            // while offline does not leave the network off when the app is disposed.
            Screen.Network(true);
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>
        /// Reads the array from the backend crew record on each access, so a count taken before a
        /// step can be compared with one taken after it.
        /// </summary>
        private JsonArray Reports => _app.Crew()["safetyReports"].AsArray();

        private void OpenReportForm()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            // Alert is checked rather than assumed, so the helper reaches the form whether or not
            // the app asks for a category first.
            if (_app.Alert != null)
            {
                Screen.Answer("Information");
            }
            Screen.Tap("Submit safety observation");
        }

        [Fact]
        public void AReportMadeOfflineIsKeptAndSentWhenTheNetworkReturns()
        {
            // The backend count is taken before anything is sent, so the check after going offline
            // can show that nothing reached the backend.
            int before = Reports.Count;
            _app.LogIn();
            Screen.Network(false);
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            Screen.Answer("Information");
            Screen.Tap("Submit safety observation");
            SafetyJobTests.FillReport(_app, "Blocked fire exit");
            Screen.Tap("SubmitButton");
            // Only the start of the offline message is matched; any text after it is not checked.
            Assert.StartsWith("No internet connection detected.Data is saved in local storage", _app.Alert);
            Screen.Answer("OK");
            // Exactly one report is held in the local incident store while offline.
            Assert.Single(_app.App.Store.Settings.GetAllIncidentDetails().Result);
            Assert.Equal(before, Reports.Count);

            // No tap follows before the checks below, so turning the network back on must by
            // itself get the stored report sent and the local copy removed.
            Screen.Network(true);

            var sent = (JsonObject)Reports.Last();
            Assert.Equal("Blocked fire exit", (string)sent["Observation"]);
            // The first rule on the sent report must carry id "SR2", as filled in by
            // SafetyJobTests.FillReport.
            Assert.Equal("SR2", (string)sent["Rules"][0]["Id"]);
            Assert.NotNull(sent["Attachment"]);
            Assert.Empty(_app.App.Store.Settings.GetAllIncidentDetails().Result);
        }

        [Fact]
        public void TheFormAsksForEachRequiredAnswer()
        {
            OpenReportForm();
            Screen.Tap("Unsafe act");
            // A date two days ahead is typed in dd/MM/yyyy form and must be refused with the date
            // validation message. Yesterday's date then passes, so the next alert concerns the
            // place.
            Screen.Type("IncidentDateEntry", DateTime.Now.AddDays(2).ToString("dd/MM/yyyy"));
            Screen.Tap("NextButton");
            Assert.Equal(SeafarerResources.SafetyDateValidation, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Type("IncidentDateEntry", DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy"));
            Screen.Tap("NextButton");
            // The form checks its answers in a fixed order: date, place, site, rules, then the
            // help question. Each step fixes one answer and expects the next alert, including the
            // trailing space in this message.
            Assert.Equal("Please Select Place of Observation ", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            // Ticking the site box answers the place question but then requires a site to be
            // picked.
            Screen.Toggle("SiteCheckBox");
            Screen.Tap("NextButton");
            Assert.Equal("Please Select Site", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Pick("SitePicker", "Rotterdam office");
            Screen.Tap("NextButton");
            Assert.Equal("Please select Violated V.Rules", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            // Picking a rule clears the last selection check, and the observation and action texts
            // are filled, so only the help question is still unanswered.
            Screen.Tap("Permit to work");
            Screen.Tap("NextButton");
            Screen.Type("ObservationEditor", "Cable across the corridor");
            Screen.Type("ActionEditor", "Taped down");
            Screen.Tap("NextButton");
            Assert.Equal("Please mention if you need any help or longer term solution to make the area safe", _app.Alert);
        }

        [Fact]
        public void OnlyAnOriginalReportCanBeCancelled()
        {
            // Seeds the backend with a report whose status is already Cancelled before logging in,
            // so the list shows it on opening.
            Reports.Add(JsonNode.Parse("{\"Id\":\"R-1\",\"IncidentDate\":\"2026-01-05T10:00:00Z\",\"Observation\":\"Old report\",\"Site\":\"Rotterdam office\",\"StatusDescription\":\"Cancelled\",\"Status\":{\"Id\":\"5\",\"Name\":\"Cancelled\"},\"CreatedOn\":\"2026-01-05T10:00:00Z\"}"));
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Report Safety Observation");
            Screen.Tap("Rotterdam office");

            // The seeded report's observation is shown, while the cancel button is absent for this
            // status.
            Assert.Contains("label Observation: \"Old report\"", Screen.Describe());
            Assert.DoesNotContain("CancelSafetyIncidentButton", Screen.Describe());
        }
    }
}
