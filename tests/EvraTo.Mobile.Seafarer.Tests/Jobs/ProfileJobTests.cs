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
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        private AndroidHost.Screen Screen => _app.Screen;

        [Fact]
        public void C1_ViewMyProfile()
        {
            Screen.Tap("ProfileIconGrid");
            Screen.Tap("PersonalDetailsHeaderStack");
            var shown = Screen.Describe();
            Assert.Contains("CrewRank: \"Second Officer\"", shown);
            Assert.Contains("\"12th Apr 1986\"", shown);
            Assert.Contains("\"Male\"", shown);
            Assert.Contains("\"Married\"", shown);
            Assert.Contains("\"PCN-48213\"", shown);
            Assert.Contains("NextOfKinRow: Next of kin details | 2 Records", shown);

            Screen.Tap("ViewPpeDetailsLayout");
            shown = Screen.Describe();
            Assert.Contains("\" 182 cm\"", shown);
            Assert.Contains("\" 43 EU\"", shown);
            Assert.Contains("\"Large\"", shown);

            Screen.Tap("AvailabilityHeader");
            Assert.Contains($"\"{DateTime.UtcNow.Date.AddDays(20):dd MMM yyyy}\"", Screen.Describe());

            Screen.Tap("AirportsHeader");
            Assert.Contains("\"ABZ - Aberdeen\"", Screen.Describe());
        }

        [Fact]
        public void C2_CompleteMyProfileChecklist()
        {
            Assert.Contains("ProfileSetupLayout: Profile set up | 11/14", Screen.Describe());
            Screen.Tap("ProfileSetupLayout");
            Assert.IsType<ProfileChecklistPage>(_app.Page);
            Screen.Item("ProfileCheckList", 1);
            Assert.IsType<AddEditAirportPage>(_app.Page);

            Screen.Pick("CountryPicker", "India");
            Screen.Type("AirportEntry", "Mum");
            Screen.Tap("BOM - Mumbai Chhatrapati Shivaji");
            Screen.Tap("SaveAirportButton");
            Assert.Contains("StatusText: \"Successfully updated\"", Screen.Describe());
            Screen.Tap("Okay");

            Assert.IsType<ProfileChecklistPage>(_app.Page);
            Assert.Contains("Profile Photo", Screen.Describe().Split("1. ")[1]);
            Screen.Back();
            Screen.Back();
            Assert.IsType<HomePage>(_app.Page);
            Assert.Contains("ProfileSetupLayout: Profile set up | 12/14", Screen.Describe());
            Assert.Contains(_app.Crew()["airports"].AsArray(), a => (string)a["Type"] == "International" && (string)a["Airport"]["Id"] == "BOM");
        }

        [Fact]
        public void C15_ViewSeaServiceHistoryAndVesselDetails()
        {
            Screen.Tap("ProfileIconGrid");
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
