/*
 * Drives each task job through a fresh JobApp, opening the task by tapping its title or with
 * _app.Push on a page name and argument. Each test completes the task on screen and reads it back
 * from the backend with Task to check its Status, responses or read date. Task takes the app as a
 * parameter and is public static, so it needs no test instance.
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
    /// Jobs E1-E6 (tasks), each done as a user does it on the app started as MainActivity starts
    /// it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class TaskJobTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>The crew member's task with the id, as the backend holds it.</summary>
        public static JsonObject Task(JobApp app, string id) => app.Crew()["tasks"].AsArray().Single(t => (string)t["TaskId"] == id).AsObject();

        [Fact]
        public void E1_ViewATaskAndCompleteIt()
        {
            _app.LogIn();
            Screen.Tap("Pre-joining");
            Screen.Tap("Tell us your joining hotel");
            Assert.IsType<UserTasksDetailPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("TaskTitle: \"Tell us your joining hotel\"", page);
            Assert.Contains("UrlInfo: \"Hotels near the port\"", page);
            // Opening the detail page alone sets TaskReadDateUTC on the backend task, before any
            // completion.
            Assert.NotNull(Task(_app, "T-4")["TaskReadDateUTC"]);

            // The first tap without additional information is refused with AppointmentInfo; after
            // typing the text, the second tap completes the task.
            Screen.Tap("MarkCompleteButton");
            Assert.Equal(SeafarerResources.AppointmentInfo, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("AdditionalInfoEntry", "Room at Hotel Maas, Rotterdam");
            Screen.Tap("MarkCompleteButton");

            Assert.Contains("button MarkUndoButton", Screen.Describe());
            var task = Task(_app, "T-4");
            // Status is 10 after completion here and in every job below, and the typed text is
            // stored as the first response.
            Assert.Equal(10, (int)task["Status"]);
            Assert.Equal("Room at Hotel Maas, Rotterdam", (string)task["Responses"][0]["Content"]["Text"]);
        }

        [Fact]
        public void E2_CompleteAnAppointmentTask()
        {
            _app.LogIn();
            // Pushes CalendarPage with argument "1" directly instead of reaching it through the
            // menu.
            _app.Push("CalendarPage", "1");
            Screen.Tap("Book your pre-joining medical");
            Assert.IsType<AppointmentPage>(_app.Page);

            // The date is typed in d/M/yyyy form; three days back is refused as
            // AppointmentFutureDate and five days ahead is accepted.
            Screen.Type("AppointmentDateEntry", DateTime.Today.AddDays(-3).ToString("d/M/yyyy"));
            Screen.Tap("MarkCompleteButton");
            Assert.Equal(SeafarerResources.AppointmentFutureDate, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("AppointmentDateEntry", DateTime.Today.AddDays(5).ToString("d/M/yyyy"));
            Screen.Tap("MarkCompleteButton");

            Assert.Contains("CompleteLabel: \"Complete\"", Screen.Describe());
            var task = Task(_app, "T-5");
            Assert.Equal(10, (int)task["Status"]);
            // The response is stored as dd/MM/yyyy. If the accepted date were 7 March 2025, it
            // would be typed as "7/3/2025" and stored as "07/03/2025".
            Assert.Equal(DateTime.Today.AddDays(5).ToString("dd/MM/yyyy"), (string)task["Responses"][0]["Content"]["Text"]);
        }

        [Fact]
        public void E3_AcknowledgeAMedicalDetailsTask()
        {
            _app.LogIn();
            _app.Push("CalendarPage", "1");
            Screen.Tap("Pre-joining medical examination");
            Assert.IsType<ViewMedicalDetailsPage>(_app.Page);
            Assert.Contains("AddressLine1: \"Aberdeen Medical Centre, 5 Union Row\"", Screen.Describe());

            // Acknowledging with MarkRead completes the task and offers undo, with no further
            // input.
            Screen.Tap("MarkRead");

            Assert.Contains("button MarkUndoButton", Screen.Describe());
            Assert.Equal(10, (int)Task(_app, "T-3")["Status"]);
        }

        [Fact]
        public void E4_AcknowledgeAContactDetailsTask()
        {
            _app.LogIn();
            // The contact page is opened directly with the task id as its argument.
            _app.Push("ViewContactDetails", "T-6");
            Assert.IsType<ViewContactDetails>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("\"fiona.reid@northseamarine.example.com\"", page);
            Assert.Contains("AdditionalInformationValue: \"Fiona handles your travel and joining papers.\"", page);

            Screen.Tap("MarkRead");

            Assert.Contains("button MarkUndoButton", Screen.Describe());
            var task = Task(_app, "T-6");
            Assert.Equal(10, (int)task["Status"]);
            // Acknowledging also leaves a read date on the task.
            Assert.NotNull(task["TaskReadDateUTC"]);
        }

        [Fact]
        public void E5_ReadACampaignAndMarkItDone()
        {
            _app.LogIn();
            Screen.Tap("Safety week");
            Assert.IsType<CampaignDetailsPage>(_app.Page);
            Assert.Contains("Report every near miss through the app.", Screen.Describe());

            // The button is found by its Acknowledge text, which must be gone after the tap.
            Screen.Tap(SeafarerResources.Acknowledge);

            Assert.Contains("Status: Completed", Screen.Describe());
            Assert.DoesNotContain(SeafarerResources.Acknowledge, Screen.Describe());
            Assert.Equal(10, (int)Task(_app, "T-7")["Status"]);
        }

        [Fact]
        public void E6_FillInAJotForm()
        {
            _app.LogIn();
            Screen.Tap("Messages");
            Screen.Tap("Tell us about your last contract");
            Screen.Tap("Open form");

            Assert.IsType<JobFormPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("\"End of contract feedback\"", page);
            // The form URL carries the crew id and vessel name as query values, with the space
            // encoded as %20.
            Assert.Contains("web jotFormView: https://form.jotform.example/241201?crewId=CRW100245&vessel=Northern%20Star", page);
        }
    }
}
