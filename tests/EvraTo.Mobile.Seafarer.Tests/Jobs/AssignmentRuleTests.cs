/*
 * Checks the rules under the assignment, schedule and travel jobs: which decline reason is sent,
 * that only an accepted reply counts, how the schedule groups weeks, where a running service
 * appears, and how event sessions are accepted or rejected. Tests change the backend data before
 * or during a job, act on screen, and read the result from the crew record, alerts, page text or
 * the schedule view model. Offers are read through AssignmentJobTests.Offer.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Utility;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the assignment, schedule and travel jobs rest on, on the app started as
    /// MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AssignmentRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void DecliningSendsTheReasonNamedByTheSwitchElseTheFirstReason()
        {
            _app.LogIn();
            Screen.Tap("NAN pending:");
            Screen.Tap("Decline");
            // VesselSwitch maps by name to reason R4.
            Screen.Toggle("VesselSwitch");
            Screen.Tap("RejectSubmitButton");
            Assert.Equal("R4", (string)AssignmentJobTests.Offer(_app, "CA-950")["RejectReasonId"]);

            // No reason's name says "contract duration": the first reason goes.
            _app.Backend.Store.Data["reference"]["pencilledRejectReasons"][1]["Name"] = "Length of the contract";
            // CA-950 is declined by now, so this decline goes to CA-951.
            Screen.Tap("NAN pending:");
            Screen.Tap("Decline");
            Screen.Toggle("ContractDurationSwitch");
            Screen.Tap("RejectSubmitButton");
            Assert.Equal("R1", (string)AssignmentJobTests.Offer(_app, "CA-951")["RejectReasonId"]);
        }

        [Fact]
        public void OnlyAnAcceptReplyCountsAsAccepted()
        {
            _app.LogIn();
            Screen.Tap("NAN pending:");
            // Answered elsewhere meanwhile: the server refuses, the page stays with an error.
            AssignmentJobTests.Offer(_app, "CA-950")["ResponseTypeDescription"] = "Reject";
            Screen.Tap("Accept");
            Screen.Tap("UnderstandButton");
            // The server refuses the reply, so an alert shows, the page stays, and the backend
            // keeps Reject.
            Assert.Equal(SeafarerResources.PencilledAssignmentErrorMsg, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Assert.IsType<NewAssignmentPage>(_app.Page);
            Assert.Equal("Reject", (string)AssignmentJobTests.Offer(_app, "CA-950")["ResponseTypeDescription"]);
        }

        [Fact]
        public void TheScheduleGroupsEventsInWeeksFromSundayAndOpensAtTheNearestWeek()
        {
            // A Wednesday at 15:30 maps to midnight of the Sunday three days earlier, and a Sunday
            // at midnight maps to itself.
            Assert.Equal(new DateTime(2026, 12, 13), new DateTime(2026, 12, 16, 15, 30, 0).GetStartOftheWeek());
            Assert.Equal(new DateTime(2026, 12, 13), new DateTime(2026, 12, 13).GetStartOftheWeek());

            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            var schedule = Screen.Run(() => (SchedulePageViewModel)_app.Page.BindingContext);
            // Every week group starts on a Sunday and holds only events from that start up to one
            // tick before the next Sunday.
            Assert.All(schedule.Appointments, week =>
            {
                Assert.Equal(DayOfWeek.Sunday, week.Start.DayOfWeek);
                Assert.All(week, e => Assert.InRange(e.StartDate, week.Start, week.Start.AddDays(7).AddTicks(-1)));
            });
            // Weeks are listed in ascending order of their start.
            Assert.Equal(schedule.Appointments.Select(w => w.Start).OrderBy(s => s), schedule.Appointments.Select(w => w.Start));
            // The selected week is the one whose start is nearest today in either direction. Only
            // the distance is compared, so either week of a tie passes.
            var nearest = schedule.Appointments.Min(w => Math.Abs((w.Start - DateTime.Today).Ticks));
            Assert.Equal(nearest, Math.Abs((schedule.SelectedEvent.Start - DateTime.Today).Ticks));
        }

        [Fact]
        public void AServiceUnderWayIsShownAtItsSignOff()
        {
            _app.LogIn("peter.olsen@example.com");
            Screen.Tap("CloseIcon");
            Screen.Tap("CalendarIconGrid");
            var signOff = DateTime.Today.AddDays(90);
            // Sign-off is 90 days from today, and the entry leads with that day and the
            // abbreviated month, then the joining details.
            Assert.Contains($"{signOff:dd} | {signOff:MMM} | Joining : Fjord Explorer | Chief Engineer | 121 days | Aberdeen", Screen.Describe());
        }

        [Fact]
        public void ASessionStartingInsideAnAcceptedOneIsNotSent()
        {
            var sessions = _app.Crew()["events"][0]["Sessions"].AsArray();
            // Added before login so the app loads it; the session runs from three to four days
            // after today.
            sessions.Add(new JsonObject { ["Id"] = "S-9", ["Data"] = "Clashing course", ["StartDateTime"] = DateTime.Today.AddDays(3), ["EndDateTime"] = DateTime.Today.AddDays(4) });
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            Screen.Item("AgendaView", 3);
            Screen.Tap("Clashing course");
            Screen.Tap("AcceptEventButton");

            // The clash is refused with an alert, and the request stays at Respond, so nothing was
            // sent.
            Assert.StartsWith("You have already accepted this session on", _app.Alert);
            Assert.Equal("Respond", (string)_app.Crew()["events"][0]["Request"]["Response"]);
        }

        [Fact]
        public void TheOnlySessionOfAnInvitationIsAcceptedWithoutAPick()
        {
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            Screen.Item("AgendaView", 7);
            Assert.Contains("EventTitle: \"Ship security awareness\"", Screen.Describe());
            // With a single session there is nothing to pick, and accepting sends S-4 for the
            // third event.
            Screen.Tap("AcceptEventButton");

            Assert.Contains("has been scheduled for Security course", Screen.Describe());
            var request = _app.Crew()["events"][2]["Request"];
            Assert.Equal(("Accepted", "S-4"), ((string)request["Response"], (string)request["SessionId"]));
        }

        [Fact]
        public void RejectingAnEventNeedsAReasonAndForOtherAComment()
        {
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            Screen.Item("AgendaView", 3);
            Screen.Tap("RejectEventButton");
            // With no reason picked, a label asks for one; Other without a comment asks for a
            // comment. Neither attempt sends anything.
            Screen.Tap("ConfirmRejectButton");
            Assert.Contains($"label \"{SeafarerResources.PleaseSelectReason}\"", Screen.Describe());

            Screen.Pick("RejectReasonPicker", "Other");
            Screen.Tap("ConfirmRejectButton");
            Assert.Contains($"label \"{SeafarerResources.PleaseAddComment}\"", Screen.Describe());
            Assert.Equal("Respond", (string)_app.Crew()["events"][0]["Request"]["Response"]);

            Screen.Type("RejectReasonEditor", "Clashes with my leave");
            Screen.Tap("ConfirmRejectButton");
            var request = _app.Crew()["events"][0]["Request"];
            // Other is sent as reason E3, with the comment as RejectResponse.
            Assert.Equal("Rejected", (string)request["Response"]);
            Assert.Equal("E3", (string)request["RejectReasonId"]);
            Assert.Equal("Clashes with my leave", (string)request["RejectResponse"]);
        }
    }
}
