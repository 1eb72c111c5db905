/*
 * Checks how the app shows task status and reacts when the server turns a task update down. Each
 * test gets a fresh JobApp whose crew data can be edited through _app.Crew() and
 * TaskJobTests.Task. There is no login in a constructor, because one test changes the data before
 * logging in. Two tests remove a task after its screen is open, then read the alert and check that
 * the action button is still there.
 */
using System;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the task jobs rest on, on the app started as MainActivity starts it, against the
    /// backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class TaskRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void ACompletedTaskIsGroupedAsCompletedUntilUnchecked()
        {
            _app.LogIn();
            // Push opens the contact details of task T-6 directly. Marking it read must put it in
            // a Completed group of one on the home screen.
            _app.Push("ViewContactDetails", "T-6");
            Screen.Tap("MarkRead");
            Screen.Tap("HomeIconGrid");
            Assert.Contains("| Completed | (1) |", Screen.Describe());

            _app.Push("ViewContactDetails", "T-6");
            // Undo must bring back MarkRead, set the task's Status to 0 and empty the Completed
            // group so it no longer shows.
            Screen.Tap("MarkUndoButton");

            Assert.Contains("button MarkRead", Screen.Describe());
            Assert.Equal(0, (int)TaskJobTests.Task(_app, "T-6")["Status"]);
            Screen.Tap("HomeIconGrid");
            Assert.DoesNotContain("| Completed |", Screen.Describe());
        }

        [Fact]
        public void ADataRecordWithNoTypeKeepsItsTask()
        {
            // The record with a null DataTypeId is added to T-4 before login so the app loads it.
            // The task must still open and show its other content.
            TaskJobTests.Task(_app, "T-4")["AdditionalData"].AsArray().Add(new JsonObject { ["AdditionalDataId"] = "AD-4-3", ["DataTypeId"] = null, ["Content"] = new JsonObject { ["Text"] = "Breakfast is included." } });
            _app.LogIn();
            Screen.Tap("Pre-joining");
            Screen.Tap("Tell us your joining hotel");

            Assert.Contains("UrlInfo: \"Hotels near the port\"", Screen.Describe());
        }

        [Fact]
        public void AnAnswerTheServerRefusesIsToBeTriedAgain()
        {
            _app.LogIn();
            Screen.Tap("Pre-joining");
            Screen.Tap("Tell us your joining hotel");
            // The task is removed after its page is open, so the answer is sent for a task the
            // crew data no longer holds.
            _app.Crew()["tasks"].AsArray().Remove(TaskJobTests.Task(_app, "T-4"));
            Screen.Type("AdditionalInfoEntry", "Room at Hotel Maas, Rotterdam");

            Screen.Tap("MarkCompleteButton");

            // The alert is the generic TryAgain text, and MarkCompleteButton stays so the answer
            // can be sent again.
            Assert.Equal(SeafarerResources.TryAgain, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Assert.Contains("button MarkCompleteButton", Screen.Describe());
        }

        [Fact]
        public void AStatusChangeTheServerRefusesShowsItsReason()
        {
            _app.LogIn();
            _app.Push("ViewContactDetails", "T-6");
            _app.Crew()["tasks"].AsArray().Remove(TaskJobTests.Task(_app, "T-6"));

            Screen.Tap("MarkRead");

            // Unlike the answer case, the alert here carries the server's own reason text, not a
            // resource string.
            Assert.Equal("The task was not found.", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Assert.Contains("button MarkRead", Screen.Describe());
        }
    }
}
