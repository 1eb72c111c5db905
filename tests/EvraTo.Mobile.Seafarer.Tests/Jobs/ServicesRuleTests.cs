/*
 * Checks two V-Loyalty rules by editing the backend crew record: a crew member without a
 * "vloyalty" entry is offered registration only, and the loyalty site opens only once the accepted
 * terms version matches the current one.
 */
using System;
using System.Text.Json.Nodes;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests.Jobs
{
    /// <summary>
    /// The rules the other services' jobs rest on, on the app started as MainActivity starts it,
    /// against the backend stand-in.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class ServicesRuleTests : IDisposable
    {
        private readonly JobApp _app = new JobApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void ACrewMemberNotInTheLoyaltyProgrammeIsOfferedToJoin()
        {
            _app.Crew().Remove("vloyalty");
            _app.LogIn();
            Screen.Tap("VCrewIconGrid");

            Assert.Contains("web VLoyaltyView: \"Join V-Loyalty", Screen.Describe());
            Assert.Contains("button \"Register for V-Loyalty\"", Screen.Describe());
            Assert.DoesNotContain("Go to V-Loyalty", Screen.Describe());
        }

        [Fact]
        public void TheLoyaltySiteOpensOnlyOnceTheCurrentTermsAreAccepted()
        {
            // Terms version "1" is accepted, so "Go to V-Loyalty" first shows the terms again
            // instead of the site.
            var accepted = JsonNode.Parse($"{{\"CrewId\":\"{(string)_app.Crew()["crewId"]}\",\"Company\":\"NSM\",\"TermsAcceptedVersion\":\"1\",\"TermsAcceptedDate\":\"2025-01-10T09:00:00Z\",\"IsActive\":true}}");
            _app.Crew()["vloyaltyTerms"] = new JsonArray(accepted);
            _app.LogIn();
            Screen.Tap("VCrewIconGrid");
            Screen.Tap("Go to V-Loyalty");
            Assert.Contains("web WebView: \"V-Loyalty terms", Screen.Describe());
            Screen.Tap("Cancel");

            // The node is the one placed in the backend record, so changing it updates the stored
            // terms without logging in again. With version "2" the site opens.
            accepted["TermsAcceptedVersion"] = "2";
            Screen.Tap("Go to V-Loyalty");
            Assert.Contains("web CmsDetailView: ", Screen.Describe());
        }
    }
}
