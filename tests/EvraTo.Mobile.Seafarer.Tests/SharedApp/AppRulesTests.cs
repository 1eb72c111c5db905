/*
 * Starts the Android app with AndroidApp and drives it through Screen to check two App behaviours.
 * The first is the page stack a tapped notification leaves for a signed-in user. The second is how
 * a client colour rewrites the six palette resources. Notification tests start a backend, publish
 * its URL in an environment variable, sign in and move off the home page. Dispose tears all of
 * this down, so each test starts fresh within the shared collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.ViewModels;
using EvraTo.Mobile.Seafarer.Views;
using SeafarerBackend;
using Xamarin.Forms;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.SharedApp
{
    /// <summary>
    /// The rules App holds: where a tapped notification takes a signed-in user, and the client
    /// branding of the colour resources. The app is started as the launcher starts it.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AppRulesTests : IDisposable
    {
        /// <summary>
        /// The first three keys are the primary colours and the last three the secondary, which is
        /// why the branding test checks Skip(3) for the untouched ones.
        /// </summary>
        private static readonly string[] Colours = { "PrimaryColor", "PrimaryColorDark", "PrimaryColorLight", "SecondaryColor", "SecondaryColorDark", "SecondaryColorLight" };

        private BackendHost _backend;
        private AndroidApp _app;

        /// <summary>
        /// Clearing the API setting matters because it is process-wide: otherwise a later test
        /// would start its app against this test's disposed backend. The null-conditional calls
        /// cover the branding tests, which never start a backend.
        /// </summary>
        public void Dispose()
        {
            _app?.Dispose();
            _backend?.Dispose();
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, null);
        }

        private Screen Screen => _app.Screen;

        private ResourceDictionary Resources => Xamarin.Forms.Application.Current.Resources;

        /// <summary>
        /// Reads the page types through Screen.Run, as every other UI read here does, bottom of the
        /// stack first, so the assertions compare whole stacks in order.
        /// </summary>
        private Type[] Stack => Screen.Run(() => Screen.TopPage.Navigation.NavigationStack.Select(p => p.GetType()).ToArray());

        /// <summary>
        /// Signs in against the backend stand-in, then leaves the home page, so a notification's
        /// route is seen to be built from the home page.
        /// </summary>
        private void StartSignedIn()
        {
            _backend = Backend.Start(0);
            // The URL goes into the setting before the app is constructed, so it is already in
            // place when AndroidApp starts.
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, _backend.BaseUrl);
            _app = new AndroidApp();
            Screen.Type("UserEmailId", "john.mariner@example.com");
            Screen.Type("PasswordEntry", "Seafarer#2024");
            Screen.Tap("LogIn");
            Screen.Answer("No");
            // Moving to DocumentUploadStatus first means a stack of HomePage plus the target shows
            // that the route was rebuilt, not pushed onto whatever page was open.
            Screen.Run(() => ((BaseViewModel)Screen.TopPage.BindingContext).Navigation.NavigateAsync(PageLibrary.DocumentUploadStatus));
            Screen.Settle();
        }

        [Fact]
        public void ANotificationWithOneIdOpensItsActionOverTheHomePageWithItsIdAndDescription()
        {
            StartSignedIn();

            // The Id is padded with spaces and comes back as "42", so the id is trimmed before it
            // reaches the view model.
            Screen.Push(new Dictionary<string, string> { ["Action"] = "PolicySignPage", ["Id"] = " 42 ", ["Description"] = "Sign the crew policy" });

            Assert.Equal(new[] { typeof(HomePage), typeof(PolicySignPage) }, Stack);
            var viewModel = (PolicySignPageViewModel)Screen.TopPage.BindingContext;
            Assert.Equal("42", viewModel.Id);
            Assert.Equal("Sign the crew policy", viewModel.PageTitle);
        }

        /// <summary>
        /// Cases: a task-detail action with two ids stops at home alone, while a policy action with
        /// two ids still opens its page. With no action at all, the message page opens.
        /// </summary>
        [Theory]
        [InlineData("UserTasksDetailPage", "1,2", new[] { typeof(HomePage) })]
        [InlineData("PolicySignPage", "1,2", new[] { typeof(HomePage), typeof(PolicySignPage) })]
        [InlineData(null, "7", new[] { typeof(HomePage), typeof(MobileAppMessagePage) })]
        public void ANotificationOfSeveralIdsOrNoActionEndsOnItsPage(string action, string id, Type[] stack)
        {
            StartSignedIn();
            var data = new Dictionary<string, string> { ["Id"] = id };
            // Only a real action is added, so the null case sends data with no Action key rather
            // than an Action key holding null.
            if (action != null)
                data["Action"] = action;

            Screen.Push(data);

            Assert.Equal(stack, Stack);
        }

        [Fact]
        public void AClientColourBrandsThePrimaryColoursByLuminosityAndLeavesTheSecondary()
        {
            // No sign-in or backend is needed, since branding is called directly on the running
            // app.
            _app = new AndroidApp();

            Screen.Run(() =>
            {
                // Setting all six keys to black first makes any key that branding leaves alone
                // show up as still black.
                foreach (var key in Colours)
                    Resources[key] = Color.Black;
                App.IntitializeClientBranding(new ClientCompany { ClientPrimaryColor = "#3366CC" });
            });

            // #3366CC has luminosity 0.5: dark is 0.4, light 0.65, same hue and saturation (ToHex
            // truncates each channel).
            Assert.Equal(Color.FromHex("#3366CC"), Resources["PrimaryColor"]);
            // Worked example: #3366CC is HSL saturation 0.6 at luminosity 0.5. At 0.4 the channels
            // span 0.16 to 0.64, giving blue 163.2, green 81.6 and red 40.8, which truncate to A3,
            // 51 and 28.
            Assert.Equal(Color.FromHex("#2851A3"), Resources["PrimaryColorDark"]);
            // At 0.65 the span is 0.44 to 0.86, giving blue 219.3, green 147.9 and red 112.2,
            // which truncate to DB, 93 and 70.
            Assert.Equal(Color.FromHex("#7093DB"), Resources["PrimaryColorLight"]);
            Assert.All(Colours.Skip(3), key => Assert.Equal(Color.Black, Resources[key]));
        }

        [Fact]
        public void WithNoClientCompanyAllSixColoursReturnToTheShippedPalette()
        {
            _app = new AndroidApp();

            Screen.Run(() =>
            {
                foreach (var key in Colours)
                    Resources[key] = Color.Black;
                App.IntitializeClientBranding(null);
            });

            // The "Original" plus key resources hold the shipped palette; a null company restores
            // every one of the six, secondary colours included.
            Assert.All(Colours, key => Assert.Equal(Resources["Original" + key], Resources[key]));
        }
    }
}
