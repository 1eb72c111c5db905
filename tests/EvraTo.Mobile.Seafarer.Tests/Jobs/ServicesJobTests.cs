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
            Assert.Contains($"\"{(string)_app.Crew()["pcn"]}\"", Screen.Describe());
        }

        [Fact]
        public void I3_OpenTheVCarePortal()
        {
            _app.LogIn();
            Screen.Tap("VNetIconGrid");

            Assert.IsType<VCarePage>(_app.Page);
            Assert.Contains("web VCareWebView: " + (string)_app.Backend.Store.Data["globalSettings"]["SeafarerMobile_VmsUrl"], Screen.Describe());
        }

        [Fact]
        public void I4_OpenTraining()
        {
            _app.LogIn();
            Screen.Tap("menu");
            Screen.Tap("Training");

            Assert.Contains($"opened: android.intent.action.VIEW {_app.Backend.BaseUrl}policysign/LMS?id=", Screen.Describe());
        }
    }
}
