/*
 * Drives the home, messages, help and content screens through taps, typing and push payloads, then
 * checks both the described screen and the records the backend holds. xUnit builds a new instance
 * per test, so each test gets its own JobApp with a new backend and app, which Dispose tears down.
 * The shared collection keeps these tests from running at the same time as others that also change
 * the process-wide API setting and the App statics that JobApp resets. Every test starts by
 * logging in, and LogIn answers No to any biometric offer, so each test begins past the login
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs B1-B11 (home, messages, help and content), each done as a user does it on the app
    /// started as MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class HomeJobTests : IDisposable
    {
        /// <summary>
        /// Logging in as this account brings up the feedback popup (B5), so tests that need the
        /// popup use this address; HomeRuleTests reuses it.
        /// </summary>
        public const string OnBoard = "peter.olsen@example.com";
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            // Unsubscribes this app from push messages, closes the app and the backend, and resets
            // the App statics, so the next test's app starts from the same state.
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>
        /// Looks a notification up by Id in the default account's record on the backend; First
        /// throws when no notification has that Id, which fails the test.
        /// </summary>
        private JsonNode Message(string id) => _app.Crew()["notifications"].AsArray().First(n => (string)n["Id"] == id);

        [Fact]
        public void B1_ViewTheHomeDashboard()
        {
            _app.LogIn();

            Assert.IsType<HomePage>(_app.Page);
            // Each expected value is matched as a fragment of the described screen: the greeting,
            // the leave status, two messages on the badge, one vessel name, an expired count of 1
            // and the SeaStars balance.
            var page = Screen.Describe();
            Assert.Contains("WelcomeCrew: \"Welcome John\"", page);
            Assert.Contains("CrewStatus: \"On leave\"", page);
            Assert.Contains("Messages: \"Messages (2)\"", page);
            Assert.Contains("Atlantic Dawn", page);
            Assert.Contains("ExpiredCount: \"1\"", page);
            Assert.Contains("You have 1250 SeaStars", page);
        }

        [Fact]
        public void B2_OpenAPushNotification()
        {
            _app.LogIn();
            // The payload carries Action and Id as JobApp.Push builds them, plus a title and body;
            // the detail page is expected to show both strings.
            Screen.Push(new Dictionary<string, string> { ["Action"] = "MessageDetailPage", ["Id"] = "N-1", ["title"] = "New assignment", ["body"] = "You have been assigned to Atlantic Dawn." });

            Assert.IsType<MessageDetailPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("\"New assignment\"", page);
            Assert.Contains("\"You have been assigned to Atlantic Dawn.\"", page);
        }

        [Fact]
        public void B3_ReadMyMessagesInbox()
        {
            _app.LogIn();
            Screen.Tap("Messages");
            Assert.IsType<MobileAppMessagePage>(_app.Page);
            // The unfiltered inbox is expected to hold five messages.
            Assert.Contains("list MessagesList: 5 items", Screen.Describe());

            // Unread only, plus the CategoryList entry at position 3, is expected to leave one
            // message, the welfare survey.
            Screen.Tap("FilterButton");
            Screen.Toggle("UnreadSwitch");
            Screen.Item("CategoryList", 3);
            Screen.Tap("ApplyButton");
            var page = Screen.Describe();
            Assert.Contains("list MessagesList: 1 items", page);
            Assert.Contains("Crew welfare survey", page);

            // A search with no match shows the localized empty text; clearing the search must
            // remove that label again.
            Screen.Type("SearchEntry", "medical");
            Assert.Contains($"NoMessages: \"{SeafarerResources.NoMessagesAvailable}\"", Screen.Describe());
            Screen.Tap("ClearSearch");
            Assert.DoesNotContain("NoMessages", Screen.Describe());
        }

        [Fact]
        public void B4_OpenAMessageAndActOnIt()
        {
            _app.LogIn();
            Screen.Tap("Messages");
            Screen.Tap("New assignment");
            Assert.IsType<MessageDetailPage>(_app.Page);
            // Opening the message must mark it read on the backend, so ReadOnTime is set on N-1.
            Assert.NotNull(Message("N-1")["ReadOnTime"]);

            // The message's action button leads to the accepted next assignment details.
            Screen.Tap("View assignment");

            Assert.IsType<AcceptedNextAssignmentDetailPage>(_app.Page);
        }

        [Fact]
        public void B5_GiveAppFeedback()
        {
            _app.LogIn(OnBoard);
            // For this account the feedback popup opens straight after login.
            Assert.Contains("== popup FeedBackPopUp", Screen.Describe());

            Screen.Tap("SmileyIcon");
            Screen.Type("AdditionalInfoEntry", "More fresh fruit");
            Screen.Tap("Submit");
            Assert.Equal(SeafarerResources.FeedBackSuccessText, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Assert.IsType<HomePage>(_app.Page);
            // For the smiley, the stored feedback is expected to hold rating 30, the suggestion as
            // Base64 of its UTF-8 bytes, and SetId SET-800.
            var feedback = _app.Crew(OnBoard)["feedback"][0];
            Assert.Equal(30, (int)feedback["rating"]);
            Assert.Equal(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("More fresh fruit")), (string)feedback["text"]);
            Assert.Equal("SET-800", (string)feedback["optionalData"]["SetId"]);
        }

        [Fact]
        public void B6_ReadTheFaq()
        {
            _app.LogIn();
            // The push opens planned assignments for ASN-901, whose help popup offers the FAQ.
            _app.Push("PlannedAssignmentsPage", "ASN-901");
            Screen.Tap("HelpButton");
            Screen.Tap("ViewFaqButton");

            Assert.IsType<SeafarerHelpPage>(_app.Page);
            // Tapping FAQ entry 2 is expected to reveal its answer text.
            Screen.Item("FaqListView", 2);
            Assert.Contains("Your payroll contact is listed under Crew Support in the menu.", Screen.Describe());
        }

        [Fact]
        public void B7_ViewInPageHelp()
        {
            _app.LogIn();
            _app.OpenSettings();
            Screen.Tap("HelpButton");
            const string help = "Change your password, language, biometric login and office mode here.";
            Assert.Contains(help, Screen.Describe());

            // Closing must take the help text off the screen.
            Screen.Tap("CloseIcon");

            Assert.DoesNotContain(help, Screen.Describe());
        }

        [Fact]
        public void B8_ReadCompanyContent()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Company news");
            // Company news is expected to list two items before one is opened.
            Assert.Contains("2 items", Screen.Describe());

            Screen.Tap("New crew portal");

            Assert.IsType<CmsContentDetailsPage>(_app.Page);
            Assert.Contains("Log in once to see your documents, assignments and payslips.", Screen.Describe());
        }

        [Fact]
        public void B9_ReadTheAppTermsAndPolicy()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Terms and Conditions");
            Screen.Tap("Seafarer App Policy");
            // Busy must be false once the first policy has loaded, and again after the second
            // policy is opened, so the loading state is never left on.
            Assert.False(((WebContentPageViewModel)_app.Page.BindingContext).Busy);

            Screen.Tap("menu");
            Screen.Tap("Terms and Conditions");
            Screen.Tap("V-Loyalty Policy");

            Assert.IsType<WebContentPage>(_app.Page);
            Assert.Contains("Points are earned for time on board", Screen.Describe());
            Assert.False(((WebContentPageViewModel)_app.Page.BindingContext).Busy);
        }

        [Fact]
        public void B10_ContactSupport()
        {
            _app.LogIn();
            // A push with id 1 opens the contact page without going through the menu.
            _app.Push("ContactUsPage", "1");
            Screen.Tap("CallIndia");
            // Dialling is handed to Android as a VIEW intent on a tel: address.
            Assert.Contains("opened: android.intent.action.VIEW tel:", Screen.Describe());

            Screen.Tap("RaiseTicketInApp");

            Assert.IsType<OpenWebUrlPage>(_app.Page);
            var url = ((OpenWebUrlPageViewModel)_app.Page.BindingContext).Url;
            // The ticket link goes to the backend's single sign-on route, with a name in the
            // query.
            Assert.StartsWith(_app.Backend.BaseUrl + "freshdesk/login/sso?name=", url);
            // Fetching the URL with a plain HttpClient checks that the backend answers it for the
            // logged-in user, whose email appears in parentheses; .Result blocks until the reply
            // arrives.
            using (var http = new HttpClient())
            {
                Assert.Contains("(john.mariner@example.com)", http.GetStringAsync(url).Result);
            }
        }

        [Fact]
        public void B11_ViewTheCrewSupportTeam()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Crew Support");
            var page = Screen.Describe();
            // Both support cells are expected to list two members each.
            Assert.Contains("list MobilisationCellMembers: 2 items", page);
            Assert.Contains("list PlanningCellMembers: 2 items", page);

            // After opening member 1 of the mobilisation cell and tapping WhatsApp, the
            // description is expected to hold both an email intent and a WhatsApp intent for that
            // member.
            Screen.Item("MobilisationCellMembers", 1);
            Screen.Tap("WhatsApp");

            page = Screen.Describe();
            Assert.Contains("opened: android.intent.action.VIEW mailto:fiona.reid@nsm.example.com", page);
            Assert.Contains("opened: android.intent.action.VIEW whatsapp://send?phone=", page);
        }
    }
}
