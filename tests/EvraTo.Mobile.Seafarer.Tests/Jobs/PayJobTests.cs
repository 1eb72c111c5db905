/*
 * Runs the pay jobs on payslips, payment and companion cards, ShipMoney registration and expense
 * claims, checking both the described screen and the records the backend then holds. The
 * constructor logs in, and xUnit builds one instance per test, so every test starts past login on
 * a new app and backend, which Dispose closes. Many asserts read backend objects directly, so they
 * depend on the claims, cards and payslips the backend starts with for the default account.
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
    /// Jobs G1-G7 (pay and money), each done as a user does it on the app started as MainActivity
    /// starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class PayJobTests : IDisposable
    {
        /// <summary>The delete, download and email icons (Font Awesome glyphs) in list rows.</summary>
        public const string Delete = "\uF2ED", Download = "\uf019", Email = "\uf0e0";

        private readonly JobApp _app = new JobApp();

        public PayJobTests()
        {
            // Because login happens here, every test in this class runs as the default account.
            _app.LogIn();
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>The crew member's claim with the id, as the backend holds it.</summary>
        public static JsonObject Claim(JobApp app, int id) => app.Crew()["expenses"].AsArray().Single(c => (int)c["Id"] == id).AsObject();

        [Fact]
        public void G1_ViewDownloadAndEmailAPayslip()
        {
            Screen.Tap("menu");
            Screen.Tap(SeafarerResources.PayslipMenuLabel);
            Assert.IsType<PayslipPage>(_app.Page);
            var shown = Screen.Describe();
            // The expected row is for the month 20 days before today, written as MMMM yyyy, so the
            // asserted text moves with the run date.
            Assert.Contains($" | {DateTime.Today.AddDays(-20):MMMM yyyy} | ", shown);
            Assert.Contains(" | Northern Star | ", shown);

            // The download glyph on row 1 asks whether to view the document; answering Yes is
            // expected to hand a PDF content URI to Android.
            Screen.Item("DetailsList", 1, Download);
            Assert.Equal("Would you like to view the document", _app.Alert);
            Screen.Answer("Yes");
            Assert.Matches(@"opened: android.intent.action.VIEW content://\S+\.pdf \(application/pdf\)", Screen.Describe());

            // Emailing asks for confirmation and names the account's address; after Ok the backend
            // records the sent payslip, which is expected to be PS-2 for row 1.
            Screen.Item("DetailsList", 1, Email);
            Assert.Contains(JobApp.Email, _app.Alert);
            Screen.Answer("Ok");
            Assert.Contains(SeafarerResources.EmailSentSuccessfully, Screen.Describe());
            Assert.Equal("PS-2", (string)_app.Crew()["sentPayslips"][0]["ETTId"]);
        }

        [Fact]
        public void G2_ViewPaymentCardsAndOpenTheShipMoneyApp()
        {
            Screen.Tap("menu");
            Screen.Tap("My cards");
            var shown = Screen.Describe();
            // The cards page is described as one pipe-separated line; the first card shows one
            // companion card.
            Assert.Contains("log into your ShipMoney account | Card id | Client name | Bank name | SM-4417-0932 | North Sea Marine | ShipMoney | View Companion Card (1) >>", shown);
            Assert.Contains("WP-2231-7785 | North Sea Marine | Westminster Prepaid", shown);

            Screen.Tap("Click to download ShipMoney App");

            Assert.Contains("opened: android.intent.action.VIEW https://play.example.invalid/shipmoney", Screen.Describe());
        }

        [Fact]
        public void G3_RequestUpdateAndCancelACompanionCard()
        {
            Screen.Tap("menu");
            Screen.Tap("My cards");
            Screen.Tap("View Companion Card (1) >>");
            Screen.Tap("ButtonAddCompanionCardRequest");
            // Submitting the empty form stops at the first missing field, the forename.
            Screen.Tap("Submit");
            Assert.Equal("Please Enter forename", _app.Alert);
            Screen.Answer("OK");
            Screen.Type("ForenameEntry", "Lucy");
            Screen.Type("SurnameEntry", "Mariner");
            Screen.Type("EmailEntry", "lucy@example.com");
            Screen.Pick("MobileCountryCodePicker", "GBR (+44)");
            Screen.Type("MobileNumberEntry", "7700 900789");
            Screen.Tap("Submit");
            Assert.Contains("Request Saved Successfully", Screen.Describe());
            Screen.Tap("Okay");
            // card is the backend's own node and is read only once, so the later update and cancel
            // asserts on it hold only while the backend changes that node in place.
            var card = _app.Crew()["companionCards"].AsArray().Last();
            Assert.Equal("Lucy", (string)card["PrintLine1Forename"]);
            // The number is stored without its space, and the country as the code before the
            // dialling prefix: GBR (+44) becomes GBR.
            Assert.Equal("7700900789", (string)card["MobilePhone"]);
            Assert.Equal("GBR", (string)card["MobilePhoneCountry"]);
            Assert.Equal("CARD-2", (string)card["CpcId"]);

            // The count has gone from 1 to 2 with the new request, which is the only one under
            // Requested.
            Screen.Tap("View Companion Card (2) >>");
            Screen.Tap("Requested (1)");
            Screen.Item("RequestedCompanionCard", 1, "Update");
            Assert.Contains("PageTitleLabel: \"Update Companion Card\"", Screen.Describe());
            Screen.Type("SurnameEntry", "Smith");
            Screen.Tap("Submit");
            Screen.Tap("Okay");
            Assert.Equal("Smith", (string)card["PrintLine2Surname"]);

            Screen.Tap("View Companion Card (2) >>");
            Screen.Tap("Requested (1)");
            // Cancelling asks for confirmation; afterwards the card is flagged IsCancelled and the
            // count falls back to 1.
            Screen.Item("RequestedCompanionCard", 1, "Cancel");
            Screen.Answer("Yes");
            Assert.Contains("Request Cancel Successfull", Screen.Describe());
            Screen.Tap("Okay");
            Assert.True((bool)card["IsCancelled"]);
            Assert.Contains("View Companion Card (1) >>", Screen.Describe());
        }

        [Fact]
        public void G4_ReadShipMoneyRegistrationInfo()
        {
            // A push with id 1 opens the registration page without going through the menu.
            _app.Push("ShipMoneyRegistrationPage", "1");

            Assert.IsType<ShipMoneyRegistrationPage>(_app.Page);
            Assert.Contains("\"Get your ShipMoney card\"", Screen.Describe());
            Screen.Tap("Register");
            Assert.Contains("opened: android.intent.action.VIEW https://shipmoney.example.invalid/register", Screen.Describe());
        }

        [Fact]
        public void G5_ListDeleteAndMarkClaimsAsHistorical()
        {
            Screen.Tap("menu");
            Screen.Tap("Expense");
            var shown = Screen.Describe();
            // The expense list starts with three active claims and one historical claim.
            Assert.Contains("Active (3)", shown);
            Assert.Contains("Historical (1)", shown);
            Assert.Contains("D | Sign-off travel home | ", shown);
            Assert.Contains(" | Northern Star | Total 45.50 USD | ", shown);

            // Marking row 3 of #6 as seen makes claim 103 historical, so Historical goes from 1 to
            // 2.
            Screen.Item("#6", 3, "Mark as seen >");
            Assert.Contains("Historical (2)", Screen.Describe());
            Assert.True((bool)Claim(_app, 103)["IsHistorical"]);

            // Deleting row 1 asks for confirmation and then cancels claim 101 on the backend;
            // Active goes from 3 to 1, because one claim was moved and one was deleted.
            Screen.Item("#6", 1, Delete);
            Assert.Equal(SeafarerResources.ExpenseDeleteConfirmation, _app.Alert);
            Screen.Answer("Yes");
            shown = Screen.Describe();
            Assert.Contains("Active (1)", shown);
            Assert.DoesNotContain("Sign-off travel home", shown);
            Assert.True((bool)Claim(_app, 101)["IsCancelled"]);
        }

        [Fact]
        public void G6_AddAClaimWithAReceiptAndEditADraft()
        {
            Screen.Tap("menu");
            Screen.Tap("Expense");
            Screen.Describe();
            // #8 opens the new claim form, where Next with no description is refused with the
            // EnterDescription alert.
            Screen.Tap("#8");
            Screen.Tap("NextButton");
            Assert.Equal(SeafarerResources.EnterDescription, _app.Alert);
            Screen.Answer("OK");
            Screen.Type("DescriptionEntry", "Visa for Valletta");
            Screen.Pick("ActivityPicker", "Joining or leaving a vessel");
            Screen.Pick("AssignmentPicker", "1");
            Screen.Tap("NextButton");
            Screen.Type("ItemDescriptionEntry", "Schengen visa fee");
            Screen.Pick("CategoryPicker", "Travel");
            Screen.Pick("ItemCurrencyPicker", "USD");
            // Amount and fraction are entered separately, so 80 and 25 give 80.25 USD.
            Screen.Type("AmountEntry", "80");
            Screen.Type("AmountFractionEntry", "25");
            Screen.Tap("UploadButton");
            // The PNG that JobApp.Photo writes is chosen as the receipt file.
            Screen.File(JobApp.Photo("visa.png"));
            Screen.Tap("SaveItemButton");
            Assert.Contains("\"80.25 USD\"", Screen.Describe());
            Screen.Tap("StepTwoNextButton");
            Screen.Toggle("PrepaidCardCheckBox");
            Screen.Tap("SaveExpenseButton");
            // Choosing Submit is expected to store StatusId 5; SaveToDraft below stores 3.
            Screen.Answer(SeafarerResources.Submit);

            Assert.IsType<ExpenseMainPage>(_app.Page);
            Assert.Contains(" | Northern Star | Total 80.25 USD | ", Screen.Describe());
            var added = _app.Crew()["expenses"].AsArray().Last();
            Assert.Equal(5, (int)added["StatusId"]);
            // Ticking the prepaid card box is expected to link the claim to CARD-2.
            Assert.Equal("CARD-2", (string)added["PaymentMethodId"]);
            var image = added["Details"][0]["ExpenseImages"][0];
            Assert.Equal("visa.png", (string)image["DisplayFilename"]);
            // The stored FileSize must equal the length of the decoded Base64 data, so it is the
            // size of the bytes actually sent.
            Assert.Equal((int)image["FileSize"], Convert.FromBase64String((string)image["Base64File"]).Length);

            // Row 2 of #6 is expected to be draft claim 101; its first item is edited and a second
            // item added.
            Screen.Item("#6", 2);
            Screen.Tap("NextButton");
            Screen.Item("ExpenseItemsList", 1);
            // Only the fraction changes, so the item goes from 45.50 to 45.75.
            Screen.Type("AmountFractionEntry", "75");
            Screen.Tap("SaveItemButton");
            Screen.Tap("AddExpenseItemButton");
            Screen.Type("ItemDescriptionEntry", "Train to Aberdeen");
            Screen.Pick("CategoryPicker", "Travel");
            Screen.Pick("ItemCurrencyPicker", "USD");
            Screen.Type("AmountEntry", "62");
            Screen.Tap("UploadButton");
            Screen.File(JobApp.Photo("train.png"));
            Screen.Tap("SaveItemButton");
            Screen.Tap("StepTwoNextButton");
            Screen.Toggle("PrepaidCardCheckBox");
            Screen.Tap("SaveExpenseButton");
            Screen.Answer(SeafarerResources.SaveToDraft);

            // The new total is 45.75 for the edited item plus 62 for the train, which gives 107.75
            // USD.
            Assert.Contains(" | Northern Star | Total 107.75 USD | ", Screen.Describe());
            var details = Claim(_app, 101)["Details"].AsArray();
            Assert.Equal(45.75, (double)details[0]["Value"]);
            Assert.Equal("train.png", (string)details[1]["ExpenseImages"][0]["DisplayFilename"]);
            Assert.Equal(3, (int)Claim(_app, 101)["StatusId"]);
        }

        [Fact]
        public void G7_ViewTheExpenseOverviewByYear()
        {
            var year = DateTime.Now.Year;
            // Moves the expense items onto known dates: three in this year, two in last year and
            // one three years back, so each year picked below has a known set of items and two
            // years back has none.
            foreach (var (id, date) in new[] { (1001, new DateTime(year, 1, 1)), (1002, new DateTime(year, 1, 1)), (1003, new DateTime(year, 1, 1)),
                (1004, new DateTime(year - 1, 6, 1)), (1005, new DateTime(year - 1, 6, 1)), (1006, new DateTime(year - 3, 6, 1)) })
            {
                _app.Crew()["expenses"].AsArray().SelectMany(c => c["Details"].AsArray()).Single(d => (int)d["Id"] == id)["ExpenseDate"] = date;
            }
            Screen.Tap("menu");
            Screen.Tap("Expense");
            Screen.Describe();
            // #7 opens the yearly overview, which starts on the current year.
            Screen.Tap("#7");

            Assert.IsType<ExpenseOverviewPage>(_app.Page);
            var shown = Screen.Describe();
            Assert.Contains($"date \"{year}\"", shown);
            // These are this year's totals per category, from items 1001 to 1003.
            Assert.Contains("\"Travel - 45.5 USD\"", shown);
            Assert.Contains("\"Training - 350 USD\"", shown);
            Assert.Contains("\"General - 120 USD\"", shown);

            // Picking any date in last year switches to that year, where only items 1004 and 1005
            // count and none of them is Training.
            Screen.Pick("#5", $"{year - 1}-06-01");
            shown = Screen.Describe();
            Assert.Contains($"date \"{year - 1}\"", shown);
            Assert.Contains("\"Travel - 410 USD\"", shown);
            Assert.Contains("\"General - 38.2 USD\"", shown);
            Assert.DoesNotContain("Training", shown);

            Screen.Pick("#5", $"{year - 2}-06-01");
            // No item falls two years back, because 1006 is three years back, so the empty label
            // shows.
            Assert.Contains("NoInfoLabel: \"No data to display\"", Screen.Describe());
        }
    }
}
