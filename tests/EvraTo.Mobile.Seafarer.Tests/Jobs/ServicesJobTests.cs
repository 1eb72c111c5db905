using System;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs I1-I5 (QR code, loyalty programme, VCare, training, policies), each done as a user
    /// does it on the app started as MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class ServicesJobTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void I1_ShowMyCrewQrCode()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("QR Code");

            Assert.IsType<QrCodePage>(_app.Page);
            // The QR page must show the crew's pcn value from the backend record, in quotes.
            Assert.Contains($"\"{(string)_app.Crew()["pcn"]}\"", Screen.Describe());
        }

        [Fact]
        public void I2_UseTheLoyaltyProgramme()
        {
            // Logs in as the HomeJobTests.OnBoard crew member; CloseIcon dismisses what opens
            // first so the grid icon can be reached.
            _app.LogIn(HomeJobTests.OnBoard);
            Screen.Tap("CloseIcon");
            Screen.Tap("VCrewIconGrid");
            Assert.IsType<VLoyaltyPage>(_app.Page);
            Assert.Contains("web VLoyaltyView: \"Join V-Loyalty", Screen.Describe());

            Screen.Tap("Register for V-Loyalty");
            Assert.Contains("web WebView: \"V-Loyalty terms", Screen.Describe());
            Screen.Tap("Save");
            // Saving before ticking the terms box raises this alert. The control addressed as "#7"
            // is then toggled and the save succeeds.
            Assert.Equal("Please tick the checkbox", _app.Alert);
            Screen.Answer(Resources.SeafarerResources.ButtonOk);
            Screen.Toggle("#7");
            Screen.Tap("Save");
            Assert.Contains("\"Terms and Condition Signed Successfull\"", Screen.Describe());
            Screen.Tap("Okay");

            // After accepting, the CMS view opens the loyalty portal on the backend address with a
            // session query.
            Assert.Contains($"web CmsDetailView: {_app.Backend.BaseUrl}vloyalty/portal?session=", Screen.Describe());
            // The backend record for the same crew member now holds accepted terms version "2".
            Assert.Equal("2", (string)_app.Crew(HomeJobTests.OnBoard)["vloyaltyTerms"][0]["TermsAcceptedVersion"]);
            Screen.Tap("HomeIconGrid");
            Screen.Tap("VCrewIconGrid");
            // Coming back to the loyalty page now shows the returning-member text instead of the
            // join offer.
            Assert.Contains("web VLoyaltyView: \"Welcome back", Screen.Describe());
        }

        [Fact]
        public void I3_OpenTheVCarePortal()
        {
            _app.LogIn();
            Screen.Tap("VNetIconGrid");

            Assert.IsType<VCarePage>(_app.Page);
            // The VCare web view URL must equal the backend's "SeafarerMobile_VmsUrl" global
            // setting.
            Assert.Contains("web VCareWebView: " + (string)_app.Backend.Store.Data["globalSettings"]["SeafarerMobile_VmsUrl"], Screen.Describe());
        }

        [Fact]
        public void I4_OpenTraining()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Training");

            // Training is not an in-app page; it opens a VIEW intent to the policysign LMS
            // address.
            Assert.Contains($"opened: android.intent.action.VIEW {_app.Backend.BaseUrl}policysign/LMS?id=", Screen.Describe());
        }

        [Fact]
        public void I5_SignAPolicy()
        {
            _app.LogIn();
            Screen.Tap("Messages");
            Screen.Tap("Policy to sign");
            Screen.Tap("Sign policy");
            Assert.IsType<PolicySignPage>(_app.Page);
            Assert.Contains("label \"K7P2Q9\"", Screen.Describe());

            // Tapping "#7" copies the code and shows "Copied". The clipboard is then read through
            // Screen.Run and must hold the same code.
            Screen.Tap("#7");
            Assert.Contains("label \"Copied\"", Screen.Describe());
            Assert.Equal("K7P2Q9", Screen.Run(() => Xamarin.Essentials.Clipboard.GetTextAsync().Result));
            Screen.Tap("#12");
            // "#12" opens the policy sign-in address as an external VIEW intent.
            Assert.Contains($"opened: android.intent.action.VIEW {_app.Backend.BaseUrl}policysign/Login/Index/Crew?UserEntity=UE9MLTMx", Screen.Describe());
        }
    }
}
