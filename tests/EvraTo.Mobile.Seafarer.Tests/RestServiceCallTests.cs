/*
 * Calls RestServiceCall directly against a LoopbackServer that is built with one status and body
 * to reply with and that records the requests it gets. The tests map status codes to exceptions:
 * 401 becomes SecurityException, while 403, 404 and 500 become WebException carrying the matching
 * RestSupport message. A successful call must send its token and body and parse the reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Xunit;

namespace EvraTo.Mobile.Seafarer.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these never start an app
    /// alongside the job tests.
    /// </summary>
    [Collection(AndroidCollection.Name)]
    public sealed class RestServiceCallTests : IDisposable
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
        public async Task ExpiredSessionIsReportedAsSecurityException()
        {
            using var server = new LoopbackServer(HttpStatusCode.Unauthorized, "");

            // A 401 with an empty body must surface as SecurityException, not as the WebException
            // the other refusals give.
            await Assert.ThrowsAsync<SecurityException>(() => RestServiceCall<Currency>.GetList(server.BaseUri + "wf/api/reference/currency", CancellationToken.None));
        }

        [Theory]
        [InlineData(HttpStatusCode.Forbidden, RestSupport.ServiceForbidden)]
        [InlineData(HttpStatusCode.NotFound, RestSupport.ServiceResourceNotFound)]
        [InlineData(HttpStatusCode.InternalServerError, RestSupport.ServiceUnavailable)]
        public async Task ServerRefusalsAreReportedWithTheirMessage(HttpStatusCode status, string message)
        {
            using var server = new LoopbackServer(status, "");

            // The exception message is compared exactly, so each status must map to its own
            // RestSupport constant.
            var error = await Assert.ThrowsAsync<WebException>(() => RestServiceCall<Currency>.PostFetchObject(server.BaseUri + "wf/api/crew/emailpayslip", new { Email = "crew@crew.test" }, CancellationToken.None));

            Assert.Equal(message, error.Message);
        }

        [Fact]
        public async Task TokenIsSentAsBearerAuthorisationAndTheReplyIsRead()
        {
            using var server = new LoopbackServer(HttpStatusCode.OK, "[{\"Code\":\"EUR\",\"Description\":\"Euro\"}]");

            // The token is passed bare under AuthorizationHeader, and the request must carry
            // "Bearer token-1", so RestServiceCall adds the prefix. CurrencyText joins Code and
            // Description, so EUR and Euro give "EUR - Euro".
            List<Currency> currencies = await RestServiceCall<Currency>.GetList(server.BaseUri + "wf/api/reference/currency", CancellationToken.None, null,
                new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, "token-1" } });

            Assert.Equal("EUR - Euro", Assert.Single(currencies).CurrencyText);
            Assert.Equal("Bearer token-1", Assert.Single(server.Requests).Authorization);
        }

        [Fact]
        public async Task DeleteSendsADeleteWithItsBody()
        {
            using var server = new LoopbackServer(HttpStatusCode.OK, "true");

            // The server replies "true", which is read as the bool result. The object must go out
            // as the JSON body of a DELETE request.
            Assert.True(await RestServiceCall<bool>.Delete(server.BaseUri + "wf/api/crew/attachment", new { Id = "ATD-3" }, CancellationToken.None));

            var request = Assert.Single(server.Requests);
            Assert.Equal(("DELETE", "{\"Id\":\"ATD-3\"}"), (request.Method, request.Body));
        }
    }
}
