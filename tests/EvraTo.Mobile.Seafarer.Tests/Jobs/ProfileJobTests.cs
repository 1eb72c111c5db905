using System;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs C1-C18 (my profile), each done as a user does it on the app started as MainActivity
    /// starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class ProfileJobTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public ProfileJobTests()
        {
            _app.LogIn();
            Screen.Tap("ProfileIconGrid");
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void C15_ViewSeaServiceHistoryAndVesselDetails()
        {
            Screen.Tap("ServiceHistoryRow");
            var shown = Screen.Describe();
            Assert.Contains("TimeInRankValue: \"4\"", shown);
            Assert.Contains("TotalExperienceValue: \"15\"", shown);
            Assert.Contains("Celtic Explorer", shown);
            Assert.Contains("Third Officer | 6m 0d", shown);

            Screen.Item("DetailsList", 2);

            Assert.IsType<VesselDetailsPage>(_app.Page);
            shown = Screen.Describe();
            Assert.Contains("VesselNameTitle: \"Celtic Explorer\"", shown);
            Assert.Contains("\"Malta\"", shown);
            Assert.Contains("\"81600\"", shown);
        }
    }
}
