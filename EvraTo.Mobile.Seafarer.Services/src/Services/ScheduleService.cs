/*
 * Wraps the crew schedule and calendar-event endpoints of the web API. Each method builds its URL
 * from ApiUriConstants.WebFrameworkApiBaseUri, sends the token held by the injected security
 * service as the authorization header, and hands the HTTP call and deserialization to
 * RestServiceCall. Security exceptions always reach the caller, while other failures become null
 * or false; GetScheduleEventList alone also lets web exceptions through. No state is kept between
 * calls, so methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public class ScheduleService : IScheduleService
    {
        /// <summary>
        /// The only shared dependency. Its Token is read each time a request is built, so a token
        /// replaced between calls is picked up by the next request.
        /// </summary>
        private readonly ISecurityService _securityService;

        public ScheduleService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        public async Task<List<ScheduleEvent>> GetScheduleEventList(CancellationToken ct)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/schedulelist");

                return await RestServiceCall<ScheduleEvent>.GetList(url, ct,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                // Rethrown here because the general Exception handler below would otherwise absorb
                // it and return null.
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Unlike the other methods, this one lets network and HTTP failures reach the
                // caller instead of returning null.
                throw webEx;
            }
            catch (Exception)
            {
                // Any other failure yields null, so callers must treat a null list separately from
                // an empty one.
                return null;
            }
        }

        public async Task<CalenderEvent> GetCalenderEventId(string Id, CancellationToken token)
        {
            try
            {
                // The id is UTF-8 encoded and then Base64 encoded before going into the query
                // string. For example, "42" gives the bytes 0x34 0x32, which encode to "NDI=". A
                // null Id makes GetBytes throw ArgumentNullException, which the general handler
                // turns into null.
                var encodedId = Convert.ToBase64String(Encoding.UTF8.GetBytes(Id));
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/calendar?encodedEventId={0}", encodedId);

                return await RestServiceCall<CalenderEvent>.GetObject(url, token, 
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // A web failure gives the same null as any other failure, so callers cannot tell
                // an unreachable server from a missing event.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<CalenderEvent>> GetCalenderEvents(CancellationToken token)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/calendar/list");

                return await RestServiceCall<CalenderEvent>.GetList(url, token,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // A failed request returns null, not an empty list.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<EventRejectReason>> GetRejectReason(CancellationToken token)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/rejectreason");

                return await RestServiceCall<EventRejectReason>.GetList(url, token,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // As above, null signals failure; an empty list would come from the server itself.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the receipt as the request body and returns the boolean the server sends back.
        /// </summary>
        public async Task<bool> MarkAsRead(EventReadReceiptRequest eventCalendarReadReceipt, CancellationToken token)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/request/readreceipt");

                return await RestServiceCall<bool>.PostFetchObject(url, eventCalendarReadReceipt, token,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // False here cannot be told apart from the server answering false.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the acceptance and returns the server's boolean result. Any failure other than a
        /// security exception also yields false.
        /// </summary>
        public async Task<bool> SeafarerRequestAccepted(EventUserAcceptRequest eventUserAccept, CancellationToken token)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/request/accepted");

                return await RestServiceCall<bool>.PostFetchObject(url, eventUserAccept, token,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as the accept call, posting the rejection body to the rejected
        /// endpoint.
        /// </summary>
        public async Task<bool> SeafarerRequestRejected(EventUserRejectRequest eventUserReject, CancellationToken token)
        {
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/event/request/rejected");

                return await RestServiceCall<bool>.PostFetchObject(url, eventUserReject, token,
                    headers: new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // As in the accept call, a web failure returns false rather than throwing.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
