using System;
using System.Linq;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the pay and money jobs rest on, on the app started as MainActivity starts it,
    /// against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class PayRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own backend, app and
        /// data folder; the collection keeps these tests from running side by side in the one
        /// process.
        /// </summary>
        private readonly JobApp _app = new JobApp();

        /// <summary>
        /// Every test starts past the login page, with the offer of biometric login declined by
        /// LogIn's default answer.
        /// </summary>
        public PayRuleTests()
        {
            _app.LogIn();
        }

        /// <summary>
        /// Tears down the app and the backend, so the next test's app neither hears this one's push
        /// messages nor keeps its office-mode flags.
        /// </summary>
        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>
        /// The menu has to be opened before its item can be tapped.
        /// </summary>
        private void Open(string menuItem)
        {
            Screen.Tap("menu");
            Screen.Tap(menuItem);
        }

        /// <summary>The line of the screen's description that holds the text.</summary>
        private string Row(string text) => Screen.Describe().Split('\n').Single(l => l.Contains(text));

        /// <summary>Starts a new claim and opens its first line.</summary>
        private void NewClaim()
        {
            // Only the claim's first step is filled; the line fields are left for the caller, and
            // the app ends on the line editor.
            Open("Expense");
            // The description is taken first so that "#8" names an element by the numbering of the
            // screen now shown.
            Screen.Describe();
            Screen.Tap("#8");
            Screen.Type("DescriptionEntry", "Crew change travel");
            Screen.Pick("ActivityPicker", "1");
            Screen.Pick("AssignmentPicker", "1");
            Screen.Tap("NextButton");
        }

        /// <summary>
        /// The picks come before the amount, and the save tap comes last, so the whole line is
        /// filled when it is checked.
        /// </summary>
        private void SaveLine(string description, string amount)
        {
            Screen.Type("ItemDescriptionEntry", description);
            Screen.Pick("CategoryPicker", "General");
            Screen.Pick("ItemCurrencyPicker", "USD");
            Screen.Type("AmountEntry", amount);
            Screen.Tap("SaveItemButton");
        }

        [Fact]
        public void OnlyAnActiveShipMoneyCardUnderTheMaximumOffersTheAppAndCompanionCards()
        {
            // With a bank name other than ShipMoney, neither the app download link nor the
            // companion-card button appears.
            _app.Crew()["paymentCards"][0]["BankName"] = "Westminster Prepaid";
            Open("My cards");
            var shown = Screen.Describe();
            Assert.DoesNotContain("Click to download ShipMoney App", shown);
            Assert.DoesNotContain("ButtonAddCompanionCardRequest", shown);

            // The ShipMoney card brings back the download link, but with the maximum set to 1 the
            // companion-card button is still not offered.
            _app.Crew()["paymentCards"][0]["BankName"] = "ShipMoney";
            _app.Backend.Store.Data["settings"]["maxCompanionCards"] = 1;
            Open("My cards");
            shown = Screen.Describe();
            Assert.Contains("Click to download ShipMoney App", shown);
            Assert.DoesNotContain("ButtonAddCompanionCardRequest", shown);
        }

        [Fact]
        public void OnlyADraftCanBeChangedAndOnlyAPaidClaimMarkedAsSeen()
        {
            // Row throws unless exactly one line of the description holds the text, so each
            // claim's description must be unique on the page.
            Open("Expense");
            // The draft row offers delete but not "Mark as seen"; the middle row offers neither;
            // only the last row can be marked as seen.
            Assert.Contains(PayJobTests.Delete, Row("Sign-off travel home"));
            Assert.DoesNotContain("Mark as seen", Row("Sign-off travel home"));
            Assert.DoesNotContain(PayJobTests.Delete, Row("Bridge resource course"));
            Assert.DoesNotContain("Mark as seen", Row("Bridge resource course"));
            Assert.Contains("Mark as seen", Row("Joining Celtic Explorer"));

            // Taken first so that "#6" numbers the list on the screen now shown; the second item
            // opens a claim whose activity is locked, and its lines can't be added to.
            Screen.Describe();
            Screen.Item("#6", 2);
            Assert.Contains("picker ActivityPicker: \"Training course\" [3 items] (disabled)", Screen.Describe());
            Screen.Tap("NextButton");
            var shown = Screen.Describe();
            Assert.Contains("Course fee", shown);
            Assert.DoesNotContain("AddExpenseItemButton", shown);
        }

        [Fact]
        public void ALineNeedsACategoryAPastDateAndAnAmount()
        {
            // The checks come in a fixed order: category first, then a date not in the future,
            // then the amount; each alert must be answered before the next tap.
            NewClaim();
            Assert.Contains("picker CategoryPicker: (Category) [3 items]", Screen.Describe());
            Screen.Type("ItemDescriptionEntry", "Taxi");
            Screen.Tap("SaveItemButton");
            Assert.Equal("Please select category", _app.Alert);
            Screen.Answer("OK");

            // A date two days ahead is rejected; two days back is taken.
            Screen.Pick("CategoryPicker", "Travel");
            Screen.Pick("ItemDatePicker", DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"));
            Screen.Tap("SaveItemButton");
            Assert.Equal(SeafarerResources.ExpenseDateValidationMessage, _app.Alert);
            Screen.Answer("OK");

            Screen.Pick("ItemDatePicker", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
            Screen.Tap("SaveItemButton");
            Assert.Equal("Please enter amount", _app.Alert);
            Screen.Answer("OK");

            // Once the amount and currency are set, the line saves and the list holds one item.
            Screen.Type("AmountEntry", "18");
            Screen.Pick("ItemCurrencyPicker", "USD");
            Screen.Tap("SaveItemButton");
            Assert.Contains("ExpenseItemsList: 1 items", Screen.Describe());
        }

        [Fact]
        public void CentsKeepTheirLeadingZeroWhenALineIsSavedAgain()
        {
            NewClaim();
            // The cents field is filled before SaveLine types the whole part, so the amount is 15
            // and 05 cents, that is 15.05; dropping the leading zero would read it back as 15.5.
            Screen.Type("AmountFractionEntry", "05");
            SaveLine("Taxi", "15");
            // Reopening the saved line must show "05" again, and saving it a second time must
            // still give 15.05 on screen and in the backend's claim.
            Screen.Item("ExpenseItemsList", 1);
            Assert.Contains("entry AmountFractionEntry: \"05\"", Screen.Describe());
            Screen.Tap("SaveItemButton");
            Assert.Contains("General | 15.05 USD", Row("Taxi"));
            Screen.Tap("StepTwoNextButton");
            Screen.Toggle("PrepaidCardCheckBox");
            Screen.Tap("SaveExpenseButton");
            Screen.Answer(SeafarerResources.SaveToDraft);

            Assert.Equal(15.05, (double)PayJobTests.Claim(_app, 105)["Details"].AsArray().Single()["Value"]);
        }

        [Fact]
        public void AClaimsTotalFollowsItsLines()
        {
            // Traced: 10 + 32 shows 42; editing the second line to 35 gives 10 + 35 = 45; deleting
            // it leaves 10.
            NewClaim();
            SaveLine("Taxi", "10");
            Screen.Tap("AddExpenseItemButton");
            SaveLine("Meals", "32");
            Assert.Contains("\"42 USD\"", Screen.Describe());
            Screen.Item("ExpenseItemsList", 2);
            Screen.Type("AmountEntry", "35");
            Screen.Tap("SaveItemButton");
            Assert.Contains("\"45 USD\"", Screen.Describe());

            // The third argument picks the delete action on the second line.
            Screen.Item("ExpenseItemsList", 2, PayJobTests.Delete);
            Assert.Contains("\"10 USD\"", Screen.Describe());
            Screen.Tap("StepTwoNextButton");
            Screen.Toggle("PrepaidCardCheckBox");
            Screen.Tap("SaveExpenseButton");
            // The claim is saved as a draft, back on the expense list; the total there and the
            // single line the backend holds must both be 10.
            Screen.Answer(SeafarerResources.SaveToDraft);

            Assert.IsType<ExpenseMainPage>(_app.Page);
            Assert.Contains("Total 10 USD", Row("Crew change travel"));
            Assert.Equal(10, (double)PayJobTests.Claim(_app, 105)["Details"].AsArray().Single()["Value"]);
        }

        [Fact]
        public void AnExpenseOfACategoryNotInTheListKeepsTheOverview()
        {
            var taxi = _app.Crew()["expenses"].AsArray().SelectMany(c => c["Details"].AsArray()).Single(d => (int)d["Id"] == 1001);
            taxi["CategoryId"] = 99;
            taxi["ExpenseDate"] = new DateTime(DateTime.Now.Year, 1, 1);
            Open("Expense");
            Screen.Describe();
            // Opening that claim must still render its overview, total included, rather than fail
            // on the unknown category.
            Screen.Tap("#7");

            Assert.Contains("\" - 45.5 USD\"", Screen.Describe());
        }
    }
}
