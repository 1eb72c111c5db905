using System;
using EvraTo.Mobile.Seafarer.Views;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// Jobs D1-D8 (assignments, schedule and travel), each done as a user does it on the app
    /// started as MainActivity starts it, against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class AssignmentJobTests : IDisposable
    {
        private const string OnBoard = "peter.olsen@example.com";
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void D4_ContactThePortAgent()
        {
            _app.LogIn(OnBoard);
            Screen.Tap("CloseIcon");
            Screen.Tap("RoundedCornerFrameView");

            Assert.IsType<PortAgentDetailsPage>(_app.Page);
            var page = Screen.Describe();
            Assert.Contains("\"Bergen Port Services AS\"", page);
            Assert.Contains("\"Captain Lars Berg\"", page);
            Screen.Tap("EmailLabel");
            Screen.Tap("PhoneLabel");
            page = Screen.Describe();
            Assert.Contains("mailto:agency@bergen-port.example.com", page);
            Assert.Contains("tel:+47 55 55 01 00", page);
        }
    }
}
