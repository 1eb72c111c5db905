/*
 * Checks the limits behind the home and help jobs: when the feedback popup is asked, the input
 * checks on a low rating, the story flag behind the FAQ button, and links inside messages. Each
 * test gets its own JobApp and backend and checks both the screen and the backend record.
 */
using System;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the home, message and help jobs rest on, on the app started as MainActivity
    /// starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class HomeRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void FeedbackIsAskedOnceForAnAssignmentEvenWhenClosedUnrated()
        {
            _app.LogIn(HomeJobTests.OnBoard);
            // Closing the popup without a rating and then logging out must still count as asked,
            // so the second login shows no popup and stores no feedback.
            Screen.Tap("CloseIcon");
            Screen.Tap("menu");
            Screen.Tap("Log out");
            Screen.Answer("Yes");

            _app.LogIn(HomeJobTests.OnBoard);

            Assert.IsType<HomePage>(_app.Page);
            Assert.DoesNotContain("popup FeedBackPopUp", Screen.Describe());
            Assert.Null(_app.Crew(HomeJobTests.OnBoard)["feedback"]);
        }

        [Fact]
        public void ABadRatingNeedsASuggestionWithoutMarkup()
        {
            _app.LogIn(HomeJobTests.OnBoard);
            Screen.Tap("SadIcon");
            // A sad rating with no suggestion must leave Submit unusable, so the tap is expected
            // to throw.
            Assert.Throws<AndroidHost.ScreenException>(() => Screen.Tap("Submit"));

            // Markup in the suggestion is refused with the special-character alert, and nothing
            // reaches the backend.
            Screen.Type("AdditionalInfoEntry", "<b>slow</b>");
            Screen.Tap("Submit");

            Assert.Equal(SeafarerResources.SpecialCharacterErrorMsg, _app.Alert);
            Assert.Null(_app.Crew(HomeJobTests.OnBoard)["feedback"]);
        }

        [Fact]
        public void TheFaqButtonShowsOnlyWhenTheStoryAsksForIt()
        {
            // The flag is removed from story 4513 before login, so the help popup shows the story
            // text without the FAQ button.
            _app.Backend.Store.Data["cms"]["stories"]["4513"]["content"].AsObject().Remove("ShowFAQButton");
            _app.LogIn();
            _app.Push("PlannedAssignmentsPage", "ASN-901");
            Screen.Tap("HelpButton");

            var page = Screen.Describe();
            Assert.Contains("Your accepted and offered assignments", page);
            Assert.DoesNotContain("ViewFaqButton", page);
        }

        [Fact]
        public void AMessagesLinkOpensInTheBrowserWithItsQuery()
        {
            _app.LogIn();
            Screen.Tap("Messages");
            Screen.Tap("Crew welfare survey");

            Screen.Tap("Open the survey");

            // The link keeps its query string when it is handed to the browser.
            Assert.Contains("opened: android.intent.action.VIEW https://survey.example.invalid/welfare?crew=CRW100245", Screen.Describe());
        }
    }
}
