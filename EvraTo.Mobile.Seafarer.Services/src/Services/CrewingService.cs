/*
 * Calls the crewing endpoints under WebFrameworkApiBaseUri for a seafarer's availability,
 * pencilled assignments and the actions on them, reject reasons and nationalities. Plain reads use
 * RestServiceCall.GetObject. Updates, actions and some fetches use PostFetchObject with an input
 * object or a null body. Every request carries an authorization header built from the injected
 * security service's current Token. SecurityException always reaches the caller; WebException does
 * too except in GetAvailabilityDetails; any other exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Holds only the security service, so one instance can serve any number of calls, each reading
    /// the latest token.
    /// </summary>
    public class CrewingService : ICrewingService
    {
        private readonly ISecurityService _securityService;

        public CrewingService(ISecurityService securityService)
        {
            _securityService = securityService;
        }
        /// <summary>
        /// This is the one method here that returns null on a network failure as well, so its
        /// callers see a dropped connection and a general error as the same null.
        /// </summary>
        public async Task<AvailabilityResponse> GetAvailabilityDetails(CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/availability";

                return await RestServiceCall<AvailabilityResponse>
                                .GetObject(url, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (System.Security.SecurityException secEx)
            {
                // A security failure is still passed on, so an authentication problem is not
                // hidden behind the null result.
                throw secEx;
            }
            catch (WebException)
            {
                // The WebException is discarded here, unlike in every other method of this class.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts the edited availability as the request body and returns the AvailabilityResponse
        /// that comes back from the server. A null result means the update failed for a reason
        /// other than security or network.
        /// </summary>
        public async Task<AvailabilityResponse> UpdateAvailabilityDetails(AvailabilityInput availabilityInput, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/availability/update";

                var response = await RestServiceCall<AvailabilityResponse>
                                .PostFetchObject(url, availabilityInput, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// Although it only reads, this request sends the PencilledInput filter as a POST body
        /// instead of query parameters.
        /// </summary>
        public async Task<List<PencilledAssignments>> GetPencilledAssignments(PencilledInput status, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/pencilledassignments";

                var response = await RestServiceCall<List<PencilledAssignments>>
                                .PostFetchObject(url, status, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// The assignment id is joined into the path, so id "42" gives
        /// .../pencilledassignment/42/accept. The note object is posted as the body.
        /// </summary>
        public async Task<AcceptRejectPencilledAssignmentResponse> AcceptPencilledAssignments(string id, AcceptPencilledInput note, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/pencilledassignment/" + id + "/accept";

                var response = await RestServiceCall<AcceptRejectPencilledAssignmentResponse>
                                .PostFetchObject(url, note, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// Uses the same path shape as accept but ends in /reject, and it returns the same response
        /// type. Only the body type differs.
        /// </summary>
        public async Task<AcceptRejectPencilledAssignmentResponse> RejectPencilledAssignments(string id, RejectPencilledInput note, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/pencilledassignment/" + id + "/reject";

                var response = await RestServiceCall<AcceptRejectPencilledAssignmentResponse>
                                .PostFetchObject(url, note, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// Returns the reasons offered for rejection. As elsewhere, a general failure gives null
        /// rather than an empty list.
        /// </summary>
        public async Task<List<RejectReason>> GetPencilledAssignmentsRejectReasons(CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/pencilledassignmentrejectreason";

                var response = await RestServiceCall<List<RejectReason>>
                                .GetObject(url, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// Posts with a null body. The assignment id in the path and the /readbyseafarer suffix
        /// carry all the information for the request.
        /// </summary>
        public async Task<AcceptRejectPencilledAssignmentResponse> PencilledAssignmentsReadByseafarer(string id, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/pencilledassignment/" + id + "/readbyseafarer";

                var response = await RestServiceCall<AcceptRejectPencilledAssignmentResponse>
                                .PostFetchObject(url, null, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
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
        /// Fetches the nationality lookup list through a POST with no body rather than through
        /// GetObject.
        /// </summary>
        public async Task<List<Lookup>> GetNationalities(CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crewing/GetNationalities";

                var response = await RestServiceCall<List<Lookup>>
                                .PostFetchObject(url, null, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                // As in the other methods, any exception that is not a security or network error
                // yields null instead of an empty list.
                return null;
            }
        }
    }
}
