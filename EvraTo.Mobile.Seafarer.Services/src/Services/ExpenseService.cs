/*
 * Wraps the expense API's endpoints as async methods that return typed results for categories,
 * headers, details, images and archiving. Each method builds its URI from
 * ApiUriConstants.ExpenseApiBaseUrl. It puts the API key in one header dictionary and the current
 * token from the injected security service in another, then passes both to the RestServiceCall
 * helper for its HTTP verb: GetList, GetObject, GetStream, PostFetchObject or PatchFetchObject.
 * The methods share only that service, so they can be called in any order. A SecurityException
 * always reaches the caller, while a WebException or any other exception becomes a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Callers must treat null as a failed call. A WebException and any other exception both end in
    /// the same null, so the caller cannot tell which one happened.
    /// </summary>
    public class ExpenseService : IExpenseService
    {
        /// <summary>
        /// Its Token property is read again on every request, so a token replaced between calls is
        /// used by the next call.
        /// </summary>
        private readonly ISecurityService _securityService;

        /// <summary>
        /// The service is stored as given. If it is null, the failure shows only when a method
        /// reads Token, and the general catch in that method turns it into a null result.
        /// </summary>
        public ExpenseService(ISecurityService securityService)
        {
            _securityService = securityService;
        }


        #region Method

        /// <summary>
        /// Fetches the seafarer categories whose CategoryType is Activity.
        /// GetExpenseCategoriesAsync reads the same endpoint and differs only in that filter value.
        /// </summary>
        public async Task<List<ExpenseCategory>> GetExpenseActivityAsync(CancellationToken token)
        {
            try
            {
                // The OData $filter keeps only rows where SeafarerCategory is true and
                // CategoryType equals 'Activity', and $select limits each returned item to its id
                // and name.
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/reference/categories?$filter=(SeafarerCategory eq true and CategoryType eq 'Activity')&$select=id,name";
                // The API key header's name and value both come from ApiUriConstants and are the
                // same for every method in this class.
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                // The authorization entry is kept apart from the key header because
                // RestServiceCall takes it as its own argument. Any change to how the token is
                // sent therefore has to be made in that helper's handling of this dictionary.
                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseCategory>.GetList(uri, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                // Rethrown so that an authorization failure stays distinct from the null returned
                // for every other failure.
                throw secEx;
            }
            catch (WebException)
            {
                // Network and HTTP failures come back as null instead of an exception.
                return null;
            }
            catch (Exception)
            {
                // Any other exception also ends as null, which gives the caller one result for
                // every non-security failure.
                return null;
            }
        }

        /// <summary>
        /// Same request as GetExpenseActivityAsync, except that the filter asks for CategoryType
        /// 'Category'.
        /// </summary>
        public async Task<List<ExpenseCategory>> GetExpenseCategoriesAsync(CancellationToken token)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/reference/categories?$filter=(SeafarerCategory eq true and CategoryType eq 'Category')&$select=id,name";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseCategory>.GetList(uri, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists the expense headers of one crew member. The id is not sent as typed but as Base64
        /// text in the query string.
        /// </summary>
        public async Task<List<ExpenseHeader>> GetExpenseByCrwIdAsync(string crewID, CancellationToken token)
        {
            try
            {
                // The id is turned into UTF-8 bytes and then Base64. For example, crewID "42"
                // gives bytes 0x34 0x32 and the text "NDI=". A null crewID makes GetBytes throw
                // ArgumentNullException, which the general catch turns into null.
                var encodedCrewID = Convert.ToBase64String(Encoding.UTF8.GetBytes(crewID));
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/headers?EncodedCrewId={encodedCrewID}";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseHeader>.GetList(uri, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts a whole new expense in one request and returns the header from the reply.
        /// SaveExpenseHeaderAsync and SaveExpenseDetailsAsync post a header and a detail
        /// separately, each to its own path.
        /// </summary>
        public async Task<ExpenseHeader> SaveExpenseAsync(AddExpenseRequest request, CancellationToken token)
        {

            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseHeader>.PostFetchObject(uri, request, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates only a header by POST to api/Expense/header. UpdateExpenseHeaderAsync sends
        /// PATCH to the same path, so the verb alone separates create from update.
        /// </summary>
        public async Task<ExpenseHeader> SaveExpenseHeaderAsync(AddExpenseHeaderRequest request, CancellationToken token)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/header";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseHeader>.PostFetchObject(uri, request, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts one detail request to api/Expense/detail and returns the ExpenseDetail read from
        /// the reply, or null on failure.
        /// </summary>
        public async Task<ExpenseDetail> SaveExpenseDetailsAsync(AddExpenseDetailRequest addExpenseRequestDetailList, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/detail";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseDetail>.PostFetchObject(uri, addExpenseRequestDetailList, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Goes through GetStream rather than a deserializing call, so the result is a Stream, not
        /// a model object. It is null on failure, so check it before reading.
        /// </summary>
        public async Task<Stream> GetExpenseImageByIdAsync(int Id, CancellationToken cancellationToken)
        {
            try
            {
                // The int id is formatted straight into the query: Id 7 gives
                // api/Media/Download?Id=7.
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Media/Download?Id={Id}";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<Stream>.GetStream(uri, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends PATCH to api/Expense/header, the path SaveExpenseHeaderAsync posts to, and returns
        /// the ExpenseHeader from the reply.
        /// </summary>
        public async Task<ExpenseHeader> UpdateExpenseHeaderAsync(UpdateExpenseHeaderRequest updatecontract, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/header";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseHeader>.PatchFetchObject(uri, updatecontract, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Sends PATCH to api/Expense/header/office and reads the reply into ExpenseUpdateRequest,
        /// the same type as the request it sends.
        /// </summary>
        public async Task<ExpenseUpdateRequest> UpdateExpenseHeaderOffice(ExpenseUpdateRequest updatecontract, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/header/office";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseUpdateRequest>.PatchFetchObject(uri, updatecontract, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the whole list in one PATCH to api/Expense/details (plural) and reads the reply as
        /// one ExpenseDetail.
        /// </summary>
        public async Task<ExpenseDetail> UpdateExpenseDetailAsync(List<UpdateExpenseDetailRequest> addExpenseRequestDetailList, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/details";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseDetail>.PatchFetchObject(uri, addExpenseRequestDetailList, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This call is a PATCH of one UpdateExpenseDetailRequest to api/Expense/detail, the same
        /// path SaveExpenseDetailsAsync uses with POST.
        /// </summary>
        public async Task<ExpenseDetail> DeleteExpenseDetailItemAsync(UpdateExpenseDetailRequest addExpenseRequestDetail, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/detail";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseDetail>.PatchFetchObject(uri, addExpenseRequestDetail, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends PATCH to api/Expense/image and returns the ExpenseImage read from the reply.
        /// </summary>
        public async Task<ExpenseImage> UpdateExpenseImageAsync(UpdateExpenseImageRequest UpdateExpenseImageRequest, CancellationToken cancellationToken)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/image";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<ExpenseImage>.PatchFetchObject(uri, UpdateExpenseImageRequest, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches one header through GetObject. Here the id is a string put into the query as
        /// given: "15" gives api/Expense/header?Id=15.
        /// </summary>
        public async Task<ExpenseHeader> GetExpenseByHeaderIdAsync(string headerId, CancellationToken token)
        {
            try
            {
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/header?Id={ headerId}";
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                
                return await RestServiceCall<ExpenseHeader>.GetObject(uri, token, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Result<bool>> MarkArchiveExpenseHeaderAsync(int headerId, CancellationToken cancellationToken)
        {
            try
            {
                // The int is added by string concatenation: headerId 57 gives
                // api/Expense/header/markashistorical?HeaderId=57 after the base URL.
                string uri = ApiUriConstants.ExpenseApiBaseUrl + $"api/Expense/header/markashistorical?HeaderId="+headerId;
                var headers = new Dictionary<string, string>
                {
                    { ApiUriConstants.xApiKey, ApiUriConstants.ExpenseApiKey },
                };

                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };

                // The same id is also sent as the PATCH body, so it appears twice in the request.
                // A failure returns null, not a Result with Success false, so check for null
                // before reading Success.
                return await RestServiceCall<Result<bool>>.PatchFetchObject(uri, headerId, cancellationToken, headers, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
