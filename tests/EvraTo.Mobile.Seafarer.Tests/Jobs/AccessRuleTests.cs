/*
 * Checks the rules behind the login and account jobs on the app as MainActivity starts it: the
 * server's password rule, code expiry from global settings, a single retry after a refused call,
 * what ending a session keeps, and the office-mode idle limit on resuming. Each test sets backend
 * data through JobApp before acting, then reads pages, alerts and stored settings. xUnit builds a
 * new instance per test, so each test gets its own JobApp.
 */
using System;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources;
using EvraTo.Mobile.Seafarer.Services.Services;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the access and account jobs rest on, on the app started as MainActivity starts
    /// it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AccessRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void ANewPasswordMustFitTheServersRule()
        {
            // The rule is the regex ^.{12,}$, meaning twelve or more characters. Its description
            // is what the page must show and what the alert repeats.
            _app.Backend.Store.Data["passwordPolicy"]["RegEx"] = "^.{12,}$";
            _app.Backend.Store.Data["passwordPolicy"]["Description"] = "Use at least 12 characters.";
            Screen.Tap("ForgotPassword");
            Screen.Type("EmailEntry", JobApp.Email);
            Screen.Tap("Send");
            Assert.Contains("label PasswordRules: \"Use at least 12 characters.\"", Screen.Describe());

            // Short#12 has eight characters, so it fails the rule even though it has a symbol and
            // digits.
            Screen.Type("NewPasswordEntry", "Short#12");
            Screen.Type("ConfirmPasswordEntry", "Short#12");
            Screen.Tap("Submit");
            Assert.Equal("Use at least 12 characters.", _app.Alert);
            Screen.Answer(SeafarerResources.ButtonOk);

            // plain long words has sixteen characters and no digit or symbol, yet it passes, so
            // the server's regex alone decides.
            Screen.Type("NewPasswordEntry", "plain long words");
            Screen.Type("ConfirmPasswordEntry", "plain long words");
            Screen.Tap("Submit");
            Assert.IsType<VerificationCodePage>(_app.Page);
        }

        [Fact]
        public void TheCodeExpiresAfterTheGlobalSettingsMinutes()
        {
            // Three minutes, the value the countdown must start from.
            _app.Backend.Store.Data["globalSettings"]["AccessCodeExpiry"] = 3;
            _app.LogIn();
            _app.OpenSettings();
            Screen.Tap("ChangePassword");
            Screen.Type("OldPasswordEntry", JobApp.Password);
            Screen.Type("NewPasswordEntry", "Harbour#Light9");
            Screen.Type("ConfirmPasswordEntry", "Harbour#Light9");
            Screen.Tap("Submit");

            // 02:5 matches 02:50 to 02:59. So the timer began at three minutes and had run between
            // one and ten seconds when the page was read.
            Assert.Contains("Code will expire in 02:5", Screen.Describe());
        }

        [Fact]
        public void ARefusedCallIsRetriedOnceAfterARefresh()
        {
            _app.LogIn();
            string refreshToken = _app.Setting("rfid");
            int calls = 0;
            string result = null;

            // The first call throws SecurityException and the second returns done. Two calls and a
            // changed rfid setting show one refresh followed by one retry.
            Invoke(() => ++calls == 1 ? throw new SecurityException() : Task.FromResult("done"), r => result = r);
            Assert.Equal(("done", 2), (result, calls));
            Assert.NotEqual(refreshToken, _app.Setting("rfid"));

            calls = 0;
            // When both calls are refused there is no third attempt. The session-expired alert
            // shows instead, and answering it returns to the login page.
            Invoke<string>(() => { calls++; throw new SecurityException(); }, r => result = r);
            Assert.Equal(2, calls);
            Assert.Equal(SeafarerResources.SessionExpired, _app.Alert);
            Screen.Answer("OK");
            Assert.IsType<LoginSeafarerPage>(_app.Page);
        }

        [Fact]
        public async Task EndingTheSessionKeepsOnlyWhatTheLoginPageNeeds()
        {
            _app.LogIn(biometric: "Yes");

            await Screen.Run(() => _app.Resolve<ISecurityService>().EndSession());

            // The session values are cleared, while the email, the secure login key and the
            // biometric choice stay for the login page.
            Assert.All(new[] { "vsid", "rfid", "loginTime" }, name => Assert.Null(_app.Setting(name)));
            Assert.Equal(JobApp.Email, _app.Setting("emailName"));
            Assert.NotNull(await _app.App.Store.Settings.GetSecureLoginKey());
            Assert.Equal("True", _app.Setting(SettingConstants.UseBiometricAuthentication));
        }

        [Fact]
        public async Task OfficeModeEndsASessionIdleForMoreThanAnHour()
        {
            _app.LogIn();
            var settings = _app.App.Store.Settings;
            var officeMode = await settings.GetOfficeModeSettingUser();
            await settings.UpdateOfficeModeSetting(new OfficeMode { SettingId = officeMode.SettingId, OfficeModeValue = true });

            Screen.Home();
            // 60.5 minutes pass between Home and Open, half a minute over the hour, so resuming
            // ends the session and clears vsid.
            JobApp.IdleFor(TimeSpan.FromMinutes(60.5));
            Screen.Open();

            Assert.IsType<LoginSeafarerPage>(_app.Page);
            Assert.Null(_app.Setting("vsid"));
        }

        /// <summary>
        /// Runs the call through the view model on screen, as every view model does its server calls.
        /// </summary>
        private void Invoke<T>(Func<Task<T>> call, Action<T> result)
        {
            // InvokeAsync is non-public on BaseViewModel, so it is found by reflection and closed
            // over T. The argument array must match its parameter list in count and order, or the
            // call throws.
            var invoke = typeof(BaseViewModel).GetMethod("InvokeAsync", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(typeof(T));
            // Called on the binding context of the page on show, which must derive from
            // BaseViewModel. Settle then lets the asynchronous call, and any retry, finish before
            // the asserts.
            Screen.Run(() => invoke.Invoke(_app.Page.BindingContext, new object[] { call, result, null, true, false }));
            Screen.Settle();
        }
    }
}
