/*
 * Drives the access, account and session jobs through the started app by automation id and button
 * text, then checks three things: the page on top, the settings the app keeps and the crew record
 * the backend holds. xUnit builds a new instance for each test, so every test gets its own JobApp
 * from the field initialiser and ends it in Dispose. No test sees another's login, settings or
 * backend edits. Tests that change backend data, such as the terms version or the language list,
 * change it before logging in.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.Views;
using Xamarin.Forms;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs A1-A13 (access, account and session), each done as a user does it on the app started
    /// as MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AccessJobTests : IDisposable
    {
        /// <summary>
        /// One JobApp per test, since xUnit builds the class once for each test; Dispose below ends
        /// it.
        /// </summary>
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void A1_LogInWithEmailAndPassword()
        {
            // An email with no password gets the app's own EnterPassword prompt. The wrong
            // password that follows gets the backend's message, shown word for word as the alert.
            Screen.Type("UserEmailId", JobApp.Email);
            Screen.Tap("LogIn");
            Assert.Equal(SeafarerResources.EnterPassword, _app.Alert);
            Screen.Answer("OK");

            _app.LogIn(password: "Wrong#2024");
            Assert.Equal("User credentials could not be authenticated", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            _app.LogIn();

            Assert.IsType<HomePage>(_app.Page);
            Assert.Contains("Welcome John", Screen.Describe());
            // A stored vsid setting and the backend's SFR_IsUserLoggedIn flag show that the login
            // reached the backend as well as the screen.
            Assert.NotNull(_app.Setting("vsid"));
            Assert.True((bool)_app.Crew()["mobileApps"][0]["SFR_IsUserLoggedIn"]);
        }

        [Fact]
        public void A2_LogInWithBiometrics()
        {
            // Biometrics are accepted at login, and a logout keeps them. After it, a failed finger
            // leaves the login page up, and a matching finger opens Home with a session token
            // stored again.
            _app.LogIn(biometric: "Yes");
            Screen.Tap("menu");
            Screen.Tap("Log out");
            Screen.Answer("Yes");

            Screen.Finger(false);
            Assert.IsType<LoginSeafarerPage>(_app.Page);
            Screen.Finger(true);

            Assert.IsType<HomePage>(_app.Page);
            Assert.NotNull(_app.Setting("vsid"));
        }

        [Fact]
        public void A3_NewTermsAreAcceptedOrTheSessionEnds()
        {
            // Raising the terms version to 4 before login makes the app show the terms. Closing
            // them ends the session, so vsid is gone.
            _app.Backend.Store.Data["clientApplications"][0]["Terms"]["Version"] = "4";
            _app.LogIn();
            Assert.IsType<TermsAndConditionsPage>(_app.Page);
            Screen.Tap("Close");
            Assert.IsType<LoginSeafarerPage>(_app.Page);
            Assert.Null(_app.Setting("vsid"));

            _app.LogIn();
            // Tapping the terms text and then Save accepts the terms. The backend then records
            // version 4 under the app's key in termsConfirmed.
            Screen.Tap("TermsConditionsTextLayout");
            Screen.Tap("Save");

            Assert.IsType<HomePage>(_app.Page);
            Assert.Equal("4", (string)_app.Crew()["termsConfirmed"]["EvraTo.Mobile.Seafarers"]);
        }

        [Fact]
        public void A4_CreateAnAccount()
        {
            const string email = "maria.santos@example.com";
            Screen.Tap("CreateAccount");
            Screen.Type("DobEntry", "03/09/1992");
            Screen.Type("UserEmailId", email);
            Screen.Tap("Send code");
            Screen.Type("EnterPasswordEntry", "weakpass");
            Screen.Type("ConfirmPasswordEntry", "weakpass");
            Screen.Tap("Submit");
            // A weak password is refused with the backend's passwordPolicy description as the
            // alert, so the wording comes from the policy the backend holds.
            Assert.Equal((string)_app.Backend.Store.Data["passwordPolicy"]["Description"], _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            Screen.Type("EnterPasswordEntry", "Maria#Sea2024");
            Screen.Type("ConfirmPasswordEntry", "Maria#Sea2024");
            Screen.Tap("Submit");
            Assert.Equal(SeafarerResources.NewCodeSent, _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);
            // The code the backend issued for this address is what the PassCode entry needs to
            // finish registration.
            Screen.Type("PassCode", _app.Code(email));
            Screen.Tap("Login");
            Assert.Contains($"\"{SeafarerResources.RegistrationdSuccess}\"", Screen.Describe());
            Screen.Tap("Okay");

            // A new account lands on the terms page, not Home, and the backend keeps the password
            // exactly as typed.
            Assert.IsType<TermsAndConditionsPage>(_app.Page);
            Assert.Equal("Maria#Sea2024", (string)_app.Crew(email)["password"]);
        }

        [Fact]
        public void A5_ResetAForgottenPassword()
        {
            Screen.Tap("ForgotPassword");
            Screen.Type("EmailEntry", JobApp.Email);
            Screen.Tap("Send");
            // Its Base64 form ends in "/", which the address has to carry escaped.
            Screen.Type("NewPasswordEntry", "Ocean#Wave7?");
            Screen.Type("ConfirmPasswordEntry", "Ocean#Wave7?");
            Screen.Tap("Submit");
            Screen.Type("VerificationCodeEntry", _app.Code());
            Screen.Tap("Send");
            // A reset finished with the emailed code ends logged in on Home, with the new password
            // in the backend.
            Assert.Contains($"\"{SeafarerResources.ForgotPasswordSuccess}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<HomePage>(_app.Page);
            Assert.Equal("Ocean#Wave7?", (string)_app.Crew()["password"]);
        }

        [Fact]
        public void A6_ChangePasswordWhileLoggedIn()
        {
            _app.LogIn();
            _app.OpenSettings();
            Screen.Tap("ChangePassword");
            Screen.Type("OldPasswordEntry", JobApp.Password);
            Screen.Type("NewPasswordEntry", "Harbour#Light9");
            Screen.Type("ConfirmPasswordEntry", "Harbour#Light9");
            Screen.Tap("Submit");
            // Changing the password also needs a verification code before the backend takes the
            // new password.
            Screen.Type("VerificationCodeEntry", _app.Code());
            Screen.Tap("Send");
            Assert.Contains($"\"{SeafarerResources.ChangePasswordSuccess}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<HomePage>(_app.Page);
            Assert.Equal("Harbour#Light9", (string)_app.Crew()["password"]);
        }

        [Fact]
        public void A7_ChangeAndVerifyTheMobileNumber()
        {
            _app.LogIn();
            _app.OpenSettings();
            Screen.Tap("ChangeMobileNumber");
            Screen.Type("PasswordEntry", JobApp.Password);
            // The picked LVA (+371) and the typed number are joined as "+371 7700900456", both on
            // the settings page and in the backend profile.
            Screen.Pick("CountryCodeListView", "LVA (+371)");
            Screen.Type("NewMobileNumberEntry", "7700900456");
            Screen.Tap("SendAccessCode");
            Screen.Answer(SeafarerResources.ButtonOk);
            Screen.Type("AccessCodeEntry", _app.Code());
            Screen.Tap("UpdateNumber");
            Assert.Contains($"\"{SeafarerResources.PhoneUpdateSuccess}\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<AccountSettingsPage>(_app.Page);
            Assert.Contains("\"+371 7700900456\"", Screen.Describe());
            Assert.Equal("+371 7700900456", (string)_app.Crew()["profile"]["CrewPrimaryMobileNumber"]);
        }

        [Fact]
        public void A8_LogOut()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Log out");
            Screen.Answer("Yes");

            Assert.IsType<LoginSeafarerPage>(_app.Page);
            // Logging out clears vsid and also turns off the backend's logged-in flag for the app.
            Assert.Null(_app.Setting("vsid"));
            Assert.False((bool)_app.Crew()["mobileApps"][0]["SFR_IsUserLoggedIn"]);
        }

        [Fact]
        public void A9_DeleteMyAccount()
        {
            _app.LogIn();
            _app.OpenSettings();
            Screen.Tap("DeleteAccount");
            Screen.Answer("Yes");

            Assert.IsType<LoginSeafarerPage>(_app.Page);
            // Deleting the account empties the email entry and the stored emailName, and the
            // backend drops the password.
            Assert.Contains("entry UserEmailId: \"\"", Screen.Describe());
            Assert.Null(_app.Setting("emailName"));
            Assert.Null((string)_app.Crew()["password"]);
        }

        [Fact]
        public void A10_TurnBiometricLoginOnAndOff()
        {
            _app.LogIn();
            _app.OpenSettings();

            Screen.Toggle("BiometricSwitch");
            Assert.Contains("switch BiometricSwitch: on", Screen.Describe());
            // Each toggle writes the setting as the text "True" or "False".
            Assert.Equal("True", _app.Setting(SettingConstants.UseBiometricAuthentication));

            Screen.Toggle("BiometricSwitch");
            Assert.Equal("False", _app.Setting(SettingConstants.UseBiometricAuthentication));
        }

        [Fact]
        public async Task A11_OfficeModeEndsAnIdleSession()
        {
            _app.LogIn();
            _app.OpenSettings();
            Screen.Toggle("OfficeModeSwitch");
            // Turning office mode on shows OfficeModePopUp first. Only after Okay is
            // OfficeModeValue stored as true.
            Assert.IsType<CustomControls.OfficeModePopUp>(_app.Page);
            Screen.Tap("Okay");
            Assert.True((await _app.App.Store.Settings.GetOfficeModeSettingUser()).OfficeModeValue);

            // Opening the settings again shows the mode on, without the popup, and idle time counts.
            Screen.Tap("menu");
            Screen.Tap("Home");
            _app.OpenSettings();
            Assert.IsType<AccountSettingsPage>(_app.Page);
            Assert.Contains("switch OfficeModeSwitch: on", Screen.Describe());
            Assert.True(App.stopWatch.IsRunning);

            // Sixty-one idle seconds is past the limit office mode enforces, so the next tap ends
            // on the login page with vsid cleared. Logging in again still reaches Home.
            JobApp.IdleFor(TimeSpan.FromSeconds(61));
            Screen.Tap("menu");
            Assert.IsType<LoginSeafarerPage>(_app.Page);
            Assert.Null(_app.Setting("vsid"));

            _app.LogIn();
            Assert.IsType<HomePage>(_app.Page);
        }

        [Fact]
        public async Task A12_ChangeTheLanguage()
        {
            // French is added to the backend's languages with a single translated string,
            // "Language". The picker then lists it, and LanguageSectionTitle reads "Langue" from
            // that string.
            _app.Backend.Store.Data["languages"].AsArray().Add(new JsonObject { ["Id"] = "fr", ["Variation"] = "fr", ["Name"] = "Français", ["Strings"] = new JsonObject { ["Language"] = "Langue" } });
            _app.LogIn();
            _app.OpenSettings();
            Screen.Pick("LanguagePicker", "Spanish");
            Screen.Tap("SaveLanguage");

            // After saving Spanish, the section title and the logout button show Spanish text, and
            // the stored language id is "es".
            Assert.Contains("label LanguageSectionTitle: \"Idioma\"", Screen.Describe());
            Assert.Contains("button LogOut: \"Cerrar sesión\"", Screen.Describe());
            Assert.Equal("es", (await _app.App.Store.Settings.GetLanguageKey()).LangaugeId);

            Screen.Tap("ChangePassword");
            Screen.Tap("Go back");
            // Leaving for ChangePassword and coming back keeps "es" in
            // Application.Current.Properties, which is read through Screen.Run.
            Assert.Equal("es", Screen.Run(() => Application.Current.Properties["languageKey"]));

            Screen.Pick("LanguagePicker", "Français");
            Screen.Tap("SaveLanguage");
            Assert.Contains("label LanguageSectionTitle: \"Langue\"", Screen.Describe());
            Assert.Equal("fr", (await _app.App.Store.Settings.GetLanguageKey()).LangaugeId);
        }

        [Fact]
        public void A13_StaySignedIn()
        {
            _app.LogIn();
            string firstToken = _app.Setting("vsid");
            // The backend refuses an expired token as it refuses an unknown one.
            Screen.Run(() => _app.Resolve<ISecurityService>().Token = "expired");

            _app.OpenSettings();
            // With the token spoiled, opening settings still shows the crew email and stores a
            // different vsid, so the app got a new token instead of ending the session.
            Assert.Contains("\"john.mariner@example.com\"", Screen.Describe());
            Assert.NotEqual(firstToken, _app.Setting("vsid"));

            // Once the backend revokes the crew's session, no new token can be had. The next page
            // shows SessionExpired, returns to login and drops rfid.
            _app.Backend.Store.Revoke(_app.Crew());
            Screen.Tap("menu");
            Screen.Tap("Home");
            Assert.Equal(SeafarerResources.SessionExpired, _app.Alert);
            Screen.Answer("OK");

            Assert.IsType<LoginSeafarerPage>(_app.Page);
            Assert.Null(_app.Setting("rfid"));
        }
    }
}
