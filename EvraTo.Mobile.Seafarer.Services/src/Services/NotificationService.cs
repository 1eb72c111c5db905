/*
 * Handles notification work against the web framework API: registering the device for push, paging
 * through messages, sending read receipts and listing categories. Each method sends only the
 * authorization header, taken from the injected security service, and calls the matching
 * RestServiceCall helper. Both SecurityException and WebException propagate to the caller. Other
 * exceptions become a failure value that differs by method: false, null, or a Result that carries
 * the exception message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Its Token is read afresh for each request.
        /// </summary>
        private readonly ISecurityService _securityService;

        public NotificationService(ISecurityService securityService)
        {
            _securityService = securityService;
        }
        /// <summary>
        /// Posts the registration request and returns the bool the reply deserializes to. A false
        /// result can also mean a non-web, non-security exception, so false alone does not say
        /// which happened.
        /// </summary>
        public async Task<bool> RegisterUserForPushNotification(RegisterPushNotificationRequest request, CancellationToken ct)
        {
            try
            {
                var uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/user/registermobileapp";

                #region headers

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };

                #endregion headers
                // Null is passed for the key headers, so only the authorization header is sent.
                bool response = await RestServiceCall<bool>.PostFetchObject(uri, request, ct, null, headerParamerter);
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<PagedList<NotificationMessage>> GetNotificationMessage(int pageNo, int pageSize, CancellationToken ct)
        {
            try
            {
                // Page number and page size go straight into the query: pageNo 2 with pageSize 20
                // gives ?pageSize=20&pageNumber=2. The values are not checked here, so zero or
                // negative numbers go to the server as given.
                var uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/notifications/getnotifications?pageSize={pageSize}&pageNumber={pageNo}";

                #region headers

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };

                #endregion headers
                // The null is cast so that the call resolves to the GetObject overload taking a
                // Dictionary for the key headers.
                PagedList<NotificationMessage> response = await RestServiceCall<PagedList<NotificationMessage>>.GetObject(uri, ct, (Dictionary<string, string>)null, headerParamerter);
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts a read receipt. The parameter named id is the whole request object sent as the
        /// body.
        /// </summary>
        public async Task<Result<string>> MarkAsRead(NotificationsReadReceiptRequest id, CancellationToken cancellationToken)
        {
            try
            {
                var uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/notifications/seafarernotification/readreceipt";

                #region headers

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };

                #endregion headers
                Result<string> response = await RestServiceCall<Result<string>>.PostFetchObject(uri, id, cancellationToken, null, headerParamerter);
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception e)
            {
                // Failure is reported as a Result with Success false and the exception message in
                // Results, not as null, so callers always get the same shape.
                var result = new Result<string>() { Results = e.Message, Success = false };
                return result;
            }
        }

        public async Task<List<Lookup>> GetNotificationCategories(CancellationToken cancellationToken)
        {
            try
            {
                var uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/notifications/categories";

                #region headers

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };

                #endregion headers
                // Categories come back as a plain list of Lookup items from GetList, not as a
                // paged list.
                List<Lookup> response = await RestServiceCall<Lookup>.GetList(uri, cancellationToken, null, headerParamerter);
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                // Any failure other than a security or web error gives null, which the caller must
                // check before using the list.
                return null;
            }
        }
    }
}
