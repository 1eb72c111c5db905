/*
 * Checks the app's REST clients against a LoopbackServer. All server addresses come from one
 * environment setting that ApiUriConstants.InitiatizeApplicationConstants reads, and the calls
 * must reach the expected path carrying the stored session token. SignedIn is the setup the call
 * tests share: it points the constants at the test server, stores token "session-1" in a fresh
 * LocalStore and builds a SecurityService on it.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using EvraTo.Mobile.Seafarer.Services.Services;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests
{
    [Collection(AndroidCollection.Name)]
    public sealed class ServiceClientTests : IDisposable
    {
        /// <summary>
        /// RestServiceCall takes its HttpClient from Xamarin.Forms' DependencyService, which is
        /// set up when the app starts.
        /// </summary>
        private readonly AndroidApp _app = new AndroidApp();

        public void Dispose()
        {
            _app.Dispose();
        }

        [Fact]
        public void EveryServerAddressComesFromTheApiSetting()
        {
            try
            {
                Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, "http://127.0.0.1:6001");
                ApiUriConstants.InitiatizeApplicationConstants();

                Assert.Equal("http://127.0.0.1:6001/wf/", ApiUriConstants.WebFrameworkApiBaseUri);
                Assert.Equal("http://127.0.0.1:6001/token/", ApiUriConstants.TokenApiBaseUri);
                Assert.Equal("http://127.0.0.1:6001/ssmarineoffice/", ApiUriConstants.SSMarineOfficeBaseUri);
                Assert.Equal("http://127.0.0.1:6001/cms/", ApiUriConstants.CmsBaseUri);
            }
            finally
            {
                // Clears the setting and re-initialises in finally, so the constants do not keep
                // this address for later tests even when an assertion fails.
                Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, null);
                ApiUriConstants.InitiatizeApplicationConstants();
            }
        }

        [Fact]
        public async Task TravelBookingsAreAskedFromTheDateWithTheSessionToken()
        {
            using var server = new LoopbackServer(HttpStatusCode.OK, "[{\"TravelId\":\"TR1\",\"CrewId\":\"C1\"}]");
            using var store = new LocalStore();
            var travel = new TravelService(await SignedIn(server, store));

            var bookings = await travel.GetTravelDetails(new DateTime(2025, 3, 1), CancellationToken.None);

            Assert.Equal("TR1", Assert.Single(bookings).TravelId);
            var request = Assert.Single(server.Requests);
            // The from-date goes into the query as yyyy-MM-dd, so 1 March 2025 becomes
            // "2025-03-01".
            Assert.Equal("GET /wf/api/travel?fromDate=2025-03-01", $"{request.Method} {request.PathAndQuery}");
            // The stored session token is sent as a Bearer Authorization header.
            Assert.Equal("Bearer session-1", request.Authorization);
        }

        [Fact]
        public async Task TaskStatusIsPostedForTheTask()
        {
            using var server = new LoopbackServer(HttpStatusCode.OK, "{\"OperationSuccess\":true}");
            using var store = new LocalStore();
            var tasks = new TaskService(await SignedIn(server, store));

            TaskStatusUpdateResponse response = await tasks.UpdateTaskStatus(CancellationToken.None, "T1", 2);

            Assert.True(response.OperationSuccess);
            var request = Assert.Single(server.Requests);
            // Both the task id and the new status number are carried in the path of a POST.
            Assert.Equal("POST /wf/api/tasks/T1/status/2", $"{request.Method} {request.PathAndQuery}");
        }

        /// <summary>
        /// The security service of a signed-in user (session token stored as "vsid"), with the
        /// server addresses pointing at the test server.
        /// </summary>
        private static async Task<SecurityService> SignedIn(LoopbackServer server, LocalStore store)
        {
            // The addresses are read once at initialisation, so the variable can be cleared right
            // afterwards while later calls still go to the test server.
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, server.BaseUri);
            ApiUriConstants.InitiatizeApplicationConstants();
            Environment.SetEnvironmentVariable(ApiUriConstants.ApiSettingName, null);
            await store.Settings.AddSetting(new AppSetting { SettingName = SettingConstants.SessionToken, SettingValue = "session-1" });
            // The service is built on the store that now holds the session token.
            return new SecurityService(store.Settings, null);
        }
    }
}
