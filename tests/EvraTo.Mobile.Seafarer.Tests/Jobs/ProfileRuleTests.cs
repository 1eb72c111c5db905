/*
 * Drives the logged-in app through the profile screens and checks which inputs it refuses. Every
 * test starts on the profile tab, because the constructor logs in and taps the profile icon before
 * any Fact runs, and Dispose tears the app down afterwards. Each refusal is read from the alert
 * and dismissed through one helper. Where the message carries extra detail, it is matched by
 * prefix instead. The bank test also reads the crew data from _app.Crew() to see whether an
 * account was stored.
 */
using System;
using System.Linq;
using EvraTo.Mobile.Seafarer.Resources;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the profile jobs rest on: the IBAN check, the availability dates, the bank
    /// wizard's required fields and the code type it saves, and the tax form's required country,
    /// each through the app as MainActivity starts it.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class ProfileRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every Fact gets its own
        /// JobApp and login.
        /// </summary>
        private readonly JobApp _app = new JobApp();

        public ProfileRuleTests()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        /// <summary>
        /// Matches the whole alert text, then answers OK so the screen underneath is in front again
        /// for the test's next step.
        /// </summary>
        private void Refused(string message)
        {
            Assert.Equal(message, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
        }

        [Fact]
        public void AnIbanWithWrongCheckDigitsIsInvalidAndHoldsTheWizard()
        {
            Screen.Tap("BankAccountRow");
            Screen.Tap("AddBankAccountButton");
            Screen.Toggle("BeneficiaryYes");
            Screen.Type("AlloteeNameEntry", "Anna Mariner");
            Screen.Toggle("salaryAccountYes");
            Screen.Toggle("IbanYes");
            // The IBAN goes in only after IbanYes is on. The validate popup must call it invalid,
            // and once the popup is closed, Next must still be refused with the ValidateIBAN
            // message.
            Screen.Type("IbanEntry", "GB82WEST12345698765433");
            Screen.Tap("ValidateIbanButton");
            Assert.Contains("IBAN is INVALID", Screen.Describe());
            Screen.Tap("CloseIbanPopupButton");
            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.ValidateIBAN);
        }

        [Fact]
        public void TheBankWizardAsksForEachRequiredField()
        {
            Screen.Tap("BankAccountRow");
            Screen.Tap("AddBankAccountButton");
            // Next on the empty wizard shows the first check. Each later step fills only the field
            // asked for and taps again, so the order of the Refused calls is the order in which
            // the wizard checks.
            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.SelectBeneficiaryOrNOK);
            Screen.Toggle("BeneficiaryYes");
            Screen.Type("AlloteeNameEntry", "Anna Mariner");
            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.SelectSalaryAccount);
            Screen.Toggle("salaryAccountNo");
            Screen.Toggle("IbanNo");
            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.SelectCodeType);
            Screen.Pick("CodeTypePicker", "IFSC");
            Screen.Tap("NextStepButton");
            // The expected message is built from Enter, the picked code type and Code, so it
            // follows the value chosen in CodeTypePicker.
            Refused(SeafarerResources.Enter + "IFSC" + SeafarerResources.Code);
            Screen.Type("CodeValueEntry", "HDFC0001234");
            Screen.Tap("NextStepButton");

            // The tap above passes the code step, so this tap reaches the account page with
            // nothing filled in.
            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.EnterAccountNo);
            Screen.Type("AccountNumberEntry", "50100123456");
            Screen.Type("BankNameEntry", "Coastal Bank");
            Screen.Type("BranchNameEntry", "Kochi");
            Screen.Pick("currencyPicker", "USD - US Dollar");
            // The value "CBK1" has 4 characters, below the length range. "1234INBB" has 8
            // characters, so it passes the length check but fails the format check. "CBKAINBB"
            // passes both.
            Screen.Type("SwiftCodeEntry", "CBK1");
            Screen.Tap("NextStepButton");
            Assert.StartsWith("Swift Code must be between 8 and 11", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("SwiftCodeEntry", "1234INBB");
            Screen.Tap("NextStepButton");
            Assert.StartsWith("Swift Code format is incorrect", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("SwiftCodeEntry", "CBKAINBB");
            Screen.Tap("NextStepButton");

            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.EnterAddress);
            Screen.Type("AddressLine1Entry", "MG Road 12");
            Screen.Type("BankCountryEntry", "Ind");
            // The country is set by tapping the INDIA item after typing part of the name, not by
            // the typed text alone.
            Screen.Tap("INDIA");
            Screen.Type("CityEntry", "Kochi");
            Screen.Type("PostcodeEntry", "682016");
            Screen.Tap("NextStepButton");

            Screen.Tap("NextStepButton");
            Refused(SeafarerResources.AddAttachment);
            // Without an attachment, the account number must not appear in the crew data, so the
            // refusal also stops the save.
            Assert.Empty(_app.Crew()["bankAccounts"].AsArray().Where(a => (string)a["AccountNo"] == "50100123456"));

            Screen.Tap("AddAttachmentButton");
            DocumentJobTests.AddPages(_app, "statement.jpg");
            Screen.Tap("NextStepButton");
            Screen.Tap("AddBankButton");
            // The new account is the last in the list, and its first code fields must hold the
            // picked type and the typed value.
            var account = _app.Crew()["bankAccounts"].AsArray().Last();
            Assert.Equal(("IFSC", "HDFC0001234"), ((string)account["BankCodeType1Description"], (string)account["BankCodeType1Value"]));
        }

        [Fact]
        public void AvailabilityIsADateFromTodayToAYearAhead()
        {
            Screen.Tap("AvailabilityHeader");
            Screen.Tap("AvailabilityButton");
            Screen.Tap("EditAvailableDate");
            // One day past a year from today is out of range. The date 31/02 has no such day, so
            // it is refused as a format error rather than a range error.
            Screen.Type("EnterNextAvailableDate", $"{DateTime.Today.AddYears(1).AddDays(1):dd/MM/yyyy}");
            Screen.Tap("SaveAvailability");
            Refused(SeafarerResources.FutureYearAvailabilityYearErrorMsg);
            Screen.Type("EnterNextAvailableDate", "31/02/2030");
            Screen.Tap("SaveAvailability");
            Refused(SeafarerResources.IncorrectDateFormatErrorMsg);
        }

        [Fact]
        public void ASaveAfterTheProfileFailedToLoadAsksForTheCountry()
        {
            Screen.Tap("HomeIconGrid");
            Screen.Tap("ProfileSetupLayout");
            // With the network off, opening checklist item 12 fails to load the profile, and OK
            // closes the resulting dialog. The network is back on before Save, so the refusal must
            // come from the missing country.
            Screen.Network(false);
            Screen.Item("ProfileCheckList", 12);
            Screen.Answer("OK");
            Screen.Network(true);
            Screen.Tap("SaveSocialSecurityButton");
            Refused(SeafarerResources.PleaseAddSocialSecurityCountry);
        }
    }
}
