/*
 * Walks the assignment, schedule and travel jobs D1 to D8 as a crew member would, by tapping,
 * typing and picking on the app MainActivity starts. Each test then checks both the screen text
 * from Screen.Describe and the crew record the backend now holds. Crew() returns that record as
 * JSON, and Travel and Offer pick one booking or offer from it by id; Offer is public and static
 * so the rule tests can reuse it. Each test logs in first, as the default account unless another
 * email is passed.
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
    /// Jobs D1-D8 (assignments, schedule and travel), each done as a user does it on the app
    /// started as MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AssignmentJobTests : IDisposable
    {
        /// <summary>
        /// Login used by D4 in place of the default account.
        /// </summary>
        private const string OnBoard = "peter.olsen@example.com";
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        /// <summary>
        /// Single throws when no booking, or more than one, has the id, so a wrong id fails the
        /// test at once.
        /// </summary>
        private JsonObject Travel(string id) =>
            _app.Crew()["travel"].AsArray().Single(t => (string)t["TravelId"] == id).AsObject();

        /// <summary>
        /// Looked up anew on every call, so a later call sees what the app has sent since.
        /// </summary>
        public static JsonObject Offer(JobApp app, string id) =>
            app.Crew()["pencilledAssignments"].AsArray().Single(o => (string)o["CrewAssignmentId"] == id).AsObject();

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void D1_RespondToAssignmentOffers()
        {
            _app.LogIn();
            Screen.Tap("NAN pending:");
            Assert.IsType<NewAssignmentPage>(_app.Page);
            Assert.Contains("label Rank: \"Chief Officer\"", Screen.Describe());
            // Opening the offer is itself recorded: the backend marks it ReadBySeafarer before any
            // answer is given.
            Assert.Equal("ReadBySeafarer", (string)Offer(_app, "CA-950")["ResponseTypeDescription"]);

            Screen.Tap("Decline");
            Screen.Toggle("OtherSwitch");
            // The angle brackets trip the special-character check; the same note without them is
            // accepted below.
            Screen.Type("OtherEntry", "Family <reasons>");
            Screen.Tap("RejectSubmitButton");
            Assert.Equal(SeafarerResources.SpecialCharacterErrorMsg, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("OtherEntry", "Family reasons");
            Screen.Tap("RejectSubmitButton");
            Assert.IsType<HomePage>(_app.Page);
            // Turning on OtherSwitch sends reason R5 together with the typed note.
            Assert.Equal("R5", (string)Offer(_app, "CA-950")["RejectReasonId"]);
            Assert.Equal("Family reasons", (string)Offer(_app, "CA-950")["RejectReasonNote"]);

            // The declined offer no longer opens from the home page, so this tap opens the next
            // one, shown by its vessel name and answered as CA-951.
            Screen.Tap("NAN pending:");
            Assert.Contains("\"Arctic Tern\"", Screen.Describe());
            Screen.Tap("Accept");
            Screen.Type("AssignmentNotesEditor", "Happy to join");
            Screen.Tap("UnderstandButton");

            Assert.IsType<HomePage>(_app.Page);
            // With no offer left pending, the pending banner disappears.
            Assert.DoesNotContain("NAN pending", Screen.Describe());
            Assert.Equal("Accept", (string)Offer(_app, "CA-951")["ResponseTypeDescription"]);
            Assert.Equal("Happy to join", (string)Offer(_app, "CA-951")["ResponseNote"]);
        }

        [Fact]
        public void D2_ViewPlannedAssignments()
        {
            _app.LogIn();
            // Opened by navigation with parameter 1 rather than by a tap. The list holds two
            // planned assignments, and the second opens its detail page.
            _app.Push("PlannedAssignmentsPage", "1");
            Assert.IsType<PlannedAssignmentsPage>(_app.Page);
            Assert.Contains("list PlannedAssignmentsList: 2 items", Screen.Describe());

            Screen.Item("PlannedAssignmentsList", 2);
            Assert.IsType<AcceptedNextAssignmentDetailPage>(_app.Page);
            Assert.Contains("label AssignmentVesselName: \"Northern Light\"", Screen.Describe());
        }

        [Fact]
        public void D3_AssignmentDetailsAndDocuments()
        {
            _app.LogIn();
            Screen.Tap("Accepted next assigment:");
            Assert.IsType<AcceptedNextAssignmentDetailPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("label AssignmentVesselName: \"Atlantic Dawn\"", page);
            Assert.Contains("\"Travel and joining arrangements for Rotterdam\"", page);
            Assert.Contains("button RunwayButton: \"Complete Your Gangway\"", page);

            // Each View button opens a document that Describe lists by file name and MIME type.
            // The guarantee letter's name is URL-encoded, with spaces as %20.
            Screen.Tap("View");
            Assert.Contains("employment-contract.pdf (application/pdf)", Screen.Describe());
            Screen.Tap("ViewCBAButton");
            Screen.Tap("ViewLOGButton");
            page = Screen.Describe();
            Assert.Contains("cba-north-sea-marine.pdf (application/pdf)", page);
            Assert.Contains("Letter%20of%20guaranteeATT-901-LOG.pdf (application/pdf)", page);

            // The mobilisation button opens the joining instructions as a CMS content page.
            Screen.Tap("MobilisationButton");
            Assert.IsType<CmsContentDetailsPage>(_app.Page);
            Assert.Contains("Check in at the agent's office in Rotterdam", Screen.Describe());
        }

        [Fact]
        public void D4_ContactThePortAgent()
        {
            _app.LogIn(OnBoard);
            Screen.Tap("CloseIcon");
            Screen.Tap("RoundedCornerFrameView");

            Assert.IsType<PortAgentDetailsPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("\"Bergen Port Services AS\"", page);
            Assert.Contains("\"Captain Lars Berg\"", page);
            // Tapping the email and phone labels hands mailto: and tel: links on, and Describe
            // then lists them.
            Screen.Tap("EmailLabel");
            Screen.Tap("PhoneLabel");
            page = Screen.Describe();
            Assert.Contains("mailto:agency@bergen-port.example.com", page);
            Assert.Contains("tel:+47 55 55 01 00", page);
        }

        [Fact]
        public void D5_ViewMySchedule()
        {
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            Assert.IsType<SchedulePage>(_app.Page);
            var page = Screen.Describe();
            // Eight agenda entries mix a joining, both travel legs and a training event, with the
            // flight numbers of each leg joined by commas.
            Assert.Contains("list AgendaView: 8 items", page);
            Assert.Contains("Joining : Atlantic Dawn | Second Officer", page);
            Assert.Contains("Travel | KL1440 Aberdeen-Amsterdam, KL1351 Amsterdam-Rotterdam | Aberdeen (ABZ)", page);
            Assert.Contains("Travel | KL1352 Rotterdam-Amsterdam, KL1439 Amsterdam-Aberdeen | Rotterdam", page);
            Assert.Contains("Fire-fighting refresher", page);

            // Week view drops the agenda list. Switching back to Agenda restores it, so the fifth
            // item, the joining, can be opened.
            Screen.Tap("ViewModeButton");
            Screen.Answer("Week");
            Assert.DoesNotContain("list AgendaView", Screen.Describe());
            Screen.Tap("ViewModeButton");
            Screen.Answer("Agenda");

            Screen.Item("AgendaView", 5);
            Assert.IsType<AcceptedNextAssignmentDetailPage>(_app.Page);
            Assert.Contains("label AssignmentVesselName: \"Atlantic Dawn\"", Screen.Describe());
        }

        [Fact]
        public void D6_AnswerATravelBooking()
        {
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            // The sixth agenda item is travel booking TR-2.
            Screen.Item("AgendaView", 6);
            Assert.IsType<SeafarerTravelDetailsPage>(_app.Page);
            Assert.Contains("\"Fly2C\"", Screen.Describe());
            Screen.Tap("RejectTravelBookingButton");
            Screen.Type("CustomEditorRejectingTravelBookingReason", "My sign-off moved");
            Screen.Tap("LabelSubmitTravelBookingReason");
            // A rejected booking is stored with ResponseStatus 20 and the typed reason.
            Assert.Equal(20, (int)Travel("TR-2")["ResponseStatus"]);
            Assert.Equal("My sign-off moved", (string)Travel("TR-2")["RejectReason"]);

            Screen.Tap("HomeIconGrid");
            Screen.Tap("TravelDetail");
            Assert.IsType<SeafarerTravelDetailsPage>(_app.Page);
            Assert.Contains("\"VT4471\"", Screen.Describe());
            // Opening the booking sets its ReadDate.
            Assert.NotNull((string)Travel("TR-1")["ReadDate"]);
            Screen.Tap("RejectTravelBookingButton");
            // With the reason still empty, Screen.Tap throws, so a rejection cannot be submitted
            // without text.
            Assert.Throws<AndroidHost.ScreenException>(() => Screen.Tap("LabelSubmitTravelBookingReason"));
            Screen.Type("CustomEditorRejectingTravelBookingReason", "The flight leaves before my medical");
            Screen.Tap("LabelSubmitTravelBookingReason");
            Assert.Equal(20, (int)Travel("TR-1")["ResponseStatus"]);
            Assert.Equal("The flight leaves before my medical", (string)Travel("TR-1")["RejectReason"]);

            // Accepting after rejecting is allowed and sets ResponseStatus to 10.
            Screen.Tap("AcceptTravelBookingButton");
            Assert.Equal(10, (int)Travel("TR-1")["ResponseStatus"]);
        }

        [Fact]
        public void D7_RespondToAnEventInvitation()
        {
            _app.LogIn();
            Screen.Tap("CalendarIconGrid");
            Screen.Item("AgendaView", 3);
            Assert.IsType<EventDetailPage>(_app.Page);
            Assert.Contains("label ContactName: \"Alan Grant\"", Screen.Describe());

            // Accepting with no session picked raises an alert and sends nothing. Picking the
            // second session afterwards sends S-2.
            Screen.Tap("AcceptEventButton");
            Assert.Equal("Please select a session", _app.Alert);
            Screen.Answer("OK");
            Screen.Tap("Second course");
            Screen.Tap("AcceptEventButton");
            Assert.Contains("has been scheduled for Second course", Screen.Describe());
            var request = _app.Crew()["events"][0]["Request"];
            Assert.Equal("Accepted", (string)request["Response"]);
            Assert.Equal("S-2", (string)request["SessionId"]);

            Screen.Tap("CloseAcknowledgeButton");
            Assert.IsType<SchedulePage>(_app.Page);
            // The event line shows the full day name 17 days ahead and the short name 18 days
            // ahead. For example, if today is a Monday, it reads Thursday - Fri.
            Assert.Contains($"Fire-fighting refresher | {DateTime.Today.AddDays(17):dddd} - {DateTime.Today.AddDays(18):ddd}", Screen.Describe());
            Assert.Contains("Aberdeen training centre | Accepted", Screen.Describe());
        }

        [Fact]
        public void D8_ViewTheCalendar()
        {
            _app.LogIn();
            // The first push opens the first task as an appointment. The second push puts
            // CalendarPage back on top so its list can be checked.
            _app.Push("CalendarPage", "1");
            Screen.Item("TaskList", 1);
            Assert.IsType<AppointmentPage>(_app.Page);

            _app.Push("CalendarPage", "1");
            Assert.IsType<CalendarPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("list TaskList: 3 items", page);
            Assert.Contains("| Pre-joining medical examination |", page);
            Assert.Contains("| Aberdeen (ABZ)-Rotterdam (RTM)", page);

            // The third task is the travel leg and opens the travel details page.
            Screen.Item("TaskList", 3);
            Assert.IsType<SeafarerTravelDetailsPage>(_app.Page);
        }
    }
}
