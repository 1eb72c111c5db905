/*
 * Wraps the crew-facing HTTP endpoints of several back-end services behind ICrewService, with one
 * async method per endpoint. Each method builds a URL from a base URI constant in ApiUriConstants
 * plus a fixed path, sometimes with Base64-encoded path segments or a True/False query flag. It
 * then hands the URL to the static RestServiceCall<T> helper for a GET, POST, PUT, PATCH, string
 * or stream call. Most calls read the current token from the injected ISecurityService at call
 * time and pass it in the last header dictionary, and a few also pass an API key in the dictionary
 * before it. The only shared state is that service reference, so no call order is required between
 * methods. Most methods pass SecurityException and WebException to the caller and turn other
 * exceptions into null, false or 0, with per-method differences noted where they occur.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;

using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Crew Service
    /// </summary>
    public class CrewService : ICrewService
    {
        #region Private Variables

        /// <summary>
        /// Token is read from this service on every request, not cached here, so a token replaced
        /// after construction is used by the next call.
        /// </summary>
        private readonly ISecurityService _securityService;

        #endregion

        #region Constructor

        /// <summary>
        /// Holds only the security service; no HTTP client or base address is kept here, because
        /// URL building and sending happen inside RestServiceCall&lt;T&gt; on each call. A null
        /// securityService is not rejected at construction. It surfaces later as a
        /// NullReferenceException when a method reads Token while building its header dictionary
        /// inside the try, and most methods then return null or false.
        /// </summary>
        public CrewService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        #endregion

        #region ICrewService implementation

        /// <summary> 
        /// Gets the primary address details asynchronously. 
        /// </summary> 
        /// <returns>The primary address details asynchronously.</returns> 
        public async Task<CrewPrimaryAddressDetailsResponse> GetPrimaryAddressDetails(CancellationToken ct)
        {
            // Error handling used by most methods in this class: SecurityException and
            // WebException are passed on to the caller, and any other exception yields null. That
            // includes an OperationCanceledException raised through ct. The specific catches must
            // stay ahead of catch (Exception); the compiler rejects a more specific catch placed
            // after a general one.
            try
            {
                // string.Format receives an already concatenated string and no arguments, so it
                // returns that text unchanged. It would throw FormatException only if the combined
                // text held a brace. The same construction recurs throughout the class.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/Crew/PrimaryAddressDetails");
                // The third argument is null and the token travels in the last dictionary, as in
                // nearly every call below.
                var response = await RestServiceCall<CrewPrimaryAddressDetailsResponse>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // Whatever the helper returns is passed on untouched, so a null here can mean
                // either that the helper itself produced null or, through the catch below, that
                // the call failed.
                return response;
            }
            catch (SecurityException secEx)
            {
                // Rethrowing keeps a SecurityException visible to the caller instead of letting
                // the general catch below turn it into null, so callers can react to an
                // authorization failure separately from other failures.
                throw secEx;
            }
            catch (WebException webEx)
            {
                // WebException is rethrown for the same reason, so callers can tell a network or
                // server failure apart from the null that other exceptions produce.
                throw webEx;
            }
            catch (Exception)
            {
                // A caller that needs to tell cancellation apart from a failed call must check its
                // own CancellationToken after seeing null, because this branch absorbs both the
                // same way.
                return null;
            }
        }

        /// <summary> 
        /// Updates the address asynchronously. 
        /// </summary> 
        /// <param name="Params">Parameters.</param> 
        /// <returns>The address asynchronously.</returns> 
        public async Task<UpdateAddressResponse> UpdateAddress(Dictionary<string, object> Params, CancellationToken ct)
        {
            try
            {
                // The path segment api/Crew is mixed case here and lower case in other methods;
                // each path is sent exactly as written in its method.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/Crew/UpdateAddress");
                // Params is handed to PostFetchObject as the request body object with no checking
                // here. Missing or misspelled keys are only noticed by the service, if at all.
                var response = await RestServiceCall<UpdateAddressResponse>.PostFetchObject(url, Params, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null means the update could not be confirmed, so the caller should not assume
                // the address was changed.
                return null;
            }
        }

        /// <summary>
        /// Updates the crew asynchronously. 
        /// </summary> 
        /// <param name="Params">The request parameter.</param>
        /// <returns>The crew async.</returns>
        public async Task<UpdateCrewResponse> UpdateCrew(Dictionary<string, object> Params, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/Crew/updatecrew");
                // As in UpdateAddress, the caller-built dictionary is posted as is, and a typed
                // UpdateCrewResponse is what comes back when the call succeeds.
                var response = await RestServiceCall<UpdateCrewResponse>.PostFetchObject(url, Params, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // A null result carries no reason for the failure, apart from the fact that it was
                // neither a SecurityException nor a WebException.
                return null;
            }
        }

        /// <summary> 
        /// Gets the countries list asynchronously. 
        /// </summary> 
        /// <returns>The countries asynchronously.</returns> 
        public async Task<List<CountriesResponse>> GetCountries(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/countries");
                // The whole List<CountriesResponse> type is the type argument to GetObject here,
                // whereas GetNextOfKinList passes only the element type to GetList. Both forms end
                // as a List<T> for the caller.
                List<CountriesResponse> countries = await RestServiceCall<List<CountriesResponse>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // Upper-cases descriptions in place using the current culture, and leaves entries
                // with a null Description untouched. If the service returns a null list, this line
                // throws NullReferenceException and the general catch returns null.
                countries.Where(usr => usr.Description != null).ToList().ForEach(p => p.Description = p.Description.ToUpper());
                // The list returned is the same instance whose descriptions were just changed, so
                // callers never see the original casing. For example, a Description of "spain"
                // comes back as "SPAIN".
                return countries;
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
                // A failed request, a null list and an error while upper-casing all end here as
                // null, so callers should read null as "no country data" rather than as an empty
                // list.
                return null;
            }
        }

        /// <summary>
        /// get the crew details asynchronously.
        /// </summary>
        /// <returns>The crew detail async.</returns>
        public async Task<CrewMemberDetails> GetCrewDetails(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew");
                // Reads api/crew into CrewMemberDetails. GetSeafarerProfileDetail fills the same
                // type from api/crew/profiledetail, and the two results are never combined in this
                // class.
                CrewMemberDetails crewDetails = await RestServiceCall<CrewMemberDetails>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return crewDetails;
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
                // Null is the only failure signal here apart from the two rethrown exception
                // types.
                return null;
            }
        }

        /// <summary>
        /// Get Seafarer Profile Detail Async.
        /// </summary>
        /// <returns>The seafarer profile detail async.</returns>
        public async Task<CrewMemberDetails> GetSeafarerProfileDetail(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/profiledetail");
                // Same result type as GetCrewDetails but a different path, so swapping one method
                // for the other changes which endpoint answers even though the compiler sees no
                // difference.
                CrewMemberDetails crewDetails = await RestServiceCall<CrewMemberDetails>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return crewDetails;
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
        /// Gets the next of kin list.
        /// </summary>
        /// <returns>The next of kin list.</returns>
        public async Task<List<NextOfKinDetails>> GetNextOfKinList(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/nextofkin");
                // GetList takes the element type NextOfKinDetails and yields a
                // List<NextOfKinDetails>, unlike GetCountries, which names the list type itself
                // with GetObject.
                List<NextOfKinDetails> nextOfKinList = await RestServiceCall<NextOfKinDetails>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return nextOfKinList;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only a WebException whose message equals this exact text becomes null. The ==
                // comparison is ordinal and case-sensitive. Every other WebException still reaches
                // the caller. If the wording of that message changes where it is raised, this
                // branch stops matching and the call throws instead.
                if (webEx.Message == "The web service resource not found on server")
                {
                    // Null therefore means either that the next-of-kin resource was not found or
                    // that the general catch below handled a failure. Callers cannot tell these
                    // two apart from the result.
                    return null;
                }

                // Any WebException with a different message, including other not-found wordings,
                // still reaches the caller.
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the next of kin summary list.
        /// </summary>
        /// <returns>The next of kin summary list.</returns>
        public async Task<List<NextOfKinDetails>> GetNextOfKinSummaryList(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/nextofkinsummary");
                // Differs from GetNextOfKinList only in the nextofkinsummary path segment; error
                // handling, including the exact-message check, is the same.
                List<NextOfKinDetails> nextOfKinList = await RestServiceCall<NextOfKinDetails>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return nextOfKinList;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Same exact-message check as in GetNextOfKinList: only this WebException is
                // turned into null.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }

                throw webEx;
            }
            catch (Exception)
            {
                // Other exceptions, cancellation among them, also produce null here, as they do in
                // GetNextOfKinList.
                return null;
            }
        }

        /// <summary>
        /// get the crew member overview details asynchronously.
        /// </summary>
        /// <returns>The crew detail async.</returns>
        public async Task<CrewMemberOverview> GetCrewOverViewDetails(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/overview");
                // Reads api/crew/overview into CrewMemberOverview. No post-processing is applied
                // before the value is returned.
                CrewMemberOverview crewMemberOverview = await RestServiceCall<CrewMemberOverview>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return crewMemberOverview;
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
                // Null covers every failure that is neither a SecurityException nor a
                // WebException.
                return null;
            }
        }

        /// <summary>
        /// get the crew uniform sizes asynchronously.
        /// </summary>
        /// <returns>The crew detail async.</returns>
        public async Task<CrewUniformSizes> GetCrewUniformSizes(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/uniformsizes");
                // The CrewUniformSizes type read here is the same type that UpdateUniformSizes
                // posts, so a value fetched here can be edited and passed straight to that update
                // call.
                CrewUniformSizes crewUniformSizes = await RestServiceCall<CrewUniformSizes>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return crewUniformSizes;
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
                // A null result means the sizes could not be read; callers should not treat it as
                // an empty set of sizes.
                return null;
            }
        }


        /// <summary>
        /// Get the crew physical characteristics async.
        /// </summary>
        /// <returns>The crew detail async.</returns>
        public async Task<PhysicalCharacteristics> GetCrewPhysicalCharacteristics(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/physicalcharacteristics");
                // The PhysicalCharacteristics read here can be passed to the typed
                // UpdatePhysicalCharacteristics overload, which posts the same type back.
                PhysicalCharacteristics physicalCharacteristics = await RestServiceCall<PhysicalCharacteristics>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return physicalCharacteristics;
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
                // Null stands for any failure other than the two rethrown exception types.
                return null;
            }
        }

        /// <summary>
        /// Updates the uniform sizes async.
        /// </summary>
        /// <param name="crewUniformSizes">The crew uniform sizes.</param>
        /// <param name="ct">The сancellation token.</param>
        /// <returns>The uniform sizes async.</returns>
        public async Task<CrewUniformSizesResponse> UpdateUniformSizes(CrewUniformSizes crewUniformSizes, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/uniformsizes/update");
                // The whole crewUniformSizes object is the request body. The reply is read as
                // CrewUniformSizesResponse, not as the sizes themselves.
                var response = await RestServiceCall<CrewUniformSizesResponse>.PostFetchObject(url, crewUniformSizes, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null means the outcome of the update is unknown; it does not by itself show
                // whether anything was saved.
                return null;
            }
        }

        /// <summary>
        /// Update the PPE UniformSizes.
        /// </summary>
        /// <param name="crewUniformSizes">The crew uniform sizes.</param>
        /// <param name="ct">The сancellation token.</param>
        /// <returns>The ppe uniform sizes async.</returns>
        public async Task<bool> UpdatePPEUniformSizes(PPEUpdateRequest crewUniformSizes, CancellationToken ct)
        {
            try
            {
                // The body is a PPEUpdateRequest posted to api/crew/ppe/update, a different path
                // and a different body type from UpdateUniformSizes.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/ppe/update");
                // bool is the type argument, so the service's reply is read directly as true or
                // false.
                var response = await RestServiceCall<bool>.PostFetchObject(url, crewUniformSizes, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // False on any other exception, so a failed call cannot be told apart from a false
                // answer from the service.
                return false;
            }
        }

        /// <summary>
        /// Update the Physical Characteristics.
        /// </summary>
        /// <param name="physicalCharacteristics">The Physical Characteristics.</param>
        /// <param name="ct">The сancellation token.</param>
        /// <returns>The PhysicalCharacteristics async.</returns>
        public async Task<PhysicalCharacteristicsResponse> UpdatePhysicalCharacteristics(PhysicalCharacteristics physicalCharacteristics, CancellationToken ct)
        {
            try
            {
                // Same endpoint as the dictionary overload of UpdatePhysicalCharacteristics. This
                // overload posts the typed object and returns a typed
                // PhysicalCharacteristicsResponse.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/physicalcharacteristics/update");
                var response = await RestServiceCall<PhysicalCharacteristicsResponse>.PostFetchObject(url, physicalCharacteristics, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // This overload returns null for a failure here, whereas the dictionary overload
                // returns false for the same kind of failure.
                return null;
            }
        }

        /// <summary>
        /// Reads api/crew/bio and returns NextAssignmentResponse. The GetNextAssignment(bool, ct)
        /// overload reads nextassignment/summary and returns AcceptedNextAssignment.
        /// </summary>
        public async Task<NextAssignmentResponse> GetNextAssignment(CancellationToken ct)
        {
            try
            {
                // GetSeafarerBio reads a different path, api/crew/seafarerbio, with a different
                // result type. This path has no cached flag.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/bio");
                var response = await RestServiceCall<NextAssignmentResponse>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null for any failure other than the two rethrown types.
                return null;
            }
        }

        /// <summary>
        /// Country code and phone number go into the path as Base64 of their UTF-8 bytes, country
        /// code first; for example "44" becomes "NDQ=". A null argument throws
        /// ArgumentNullException inside the try, and the method returns false.
        /// </summary>
        public async Task<bool> SendPhoneNumberVerificationCode(string countryCode, string phoneNumber, CancellationToken ct)
        {
            try
            {
                string encodedcountryCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(countryCode));
                string encodedphoneNumber = Convert.ToBase64String(Encoding.UTF8.GetBytes(phoneNumber));
                // The encoded country code and phone number become two path segments after the
                // fixed prefix, separated by a single slash; no query string is used.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/user/sendphonenumberverificationcode/" + encodedcountryCode + "/" + encodedphoneNumber);
                // The posted form has no fields; all data travels in the path.
                FormUrlEncodedContent postContent = new FormUrlEncodedContent(new Dictionary<string, string>());
                var response = await RestServiceCall<string>.PostFetchString(url, postContent, default(CancellationToken), null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } }, true);
                // The reply string is not inspected, so true only means that no exception was
                // raised.
                return true;
            }
            catch (SecurityException secEx)
            {
                // Here SecurityException and WebException still reach the caller, unlike in
                // AddVerifiedPhoneNumber, which turns both into false.
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                // False means either that the request did not complete or that an argument was
                // null; callers cannot tell which.
                return false;
            }
        }

        /// <summary>
        /// Path order here is phone number, then code, then country code.
        /// SendPhoneNumberVerificationCode puts the country code first. The segments are
        /// positional, so reordering them changes what the server receives.
        /// </summary>
        public async Task<bool> AddVerifiedPhoneNumber(string countryCode, string phoneNumber, string authenticationCode, CancellationToken ct)
        {
            try
            {
                string encodedcountryCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(countryCode));
                string encodedphoneNumber = Convert.ToBase64String(Encoding.UTF8.GetBytes(phoneNumber));
                // Each of the three values is encoded separately. A null in any of them throws
                // ArgumentNullException inside the try, and the single catch below returns false.
                string encodedAuthenticationCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticationCode));
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/user/addverifiedphonenumber/" + encodedphoneNumber + "/" + encodedAuthenticationCode + "/" + encodedcountryCode);
                FormUrlEncodedContent postContent = new FormUrlEncodedContent(new Dictionary<string, string>());
                var response = await RestServiceCall<string>.PostFetchString(url, postContent, default(CancellationToken), null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } }, true);
                // As in SendPhoneNumberVerificationCode, true here only shows that the call
                // returned without an exception.
                return true;
            }
            catch (Exception)
            {
                // Unlike most methods, a SecurityException or WebException also ends here as false
                // instead of reaching the caller.
                return false;
            }
        }

        /// <summary>
        /// Reads the light service-history endpoint by giving the whole
        /// List&lt;SeaServiceHistory&gt; type to GetObject rather than passing the element type to
        /// GetList. Failures other than SecurityException or WebException yield null.
        /// </summary>
        public async Task<List<SeaServiceHistory>> GetSeaServiceHistory(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/seafarerservicehistorylight");
                var response = await RestServiceCall<List<SeaServiceHistory>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Reads the light summary endpoint into a single SeaServiceSummary. Nothing here depends
        /// on GetSeaServiceHistory, so the two can be called in either order.
        /// </summary>
        public async Task<SeaServiceSummary> GetSeaServiceSummary(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/seafarerservicesummarylight");
                var response = await RestServiceCall<SeaServiceSummary>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Reads api/crew/documents into a List&lt;MyDocuments&gt; through GetObject, with the
        /// usual handling: the two named exception types are rethrown and everything else gives
        /// null.
        /// </summary>
        public async Task<List<MyDocuments>> GetMyDocuments(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/documents");
                var response = await RestServiceCall<List<MyDocuments>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// documentName is sent as Base64 of its UTF-8 bytes; for example "a.pdf" becomes
        /// "YS5wZGY=".
        /// </summary>
        public async Task<Stream> DownloadMyDocument(CancellationToken ct, string documentName, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os)
        {
            try
            {
                string encodedDocumentName = Convert.ToBase64String(Encoding.UTF8.GetBytes(documentName));
                // The encoded name is the last path segment, directly after api/crew/document/.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/document/" + encodedDocumentName);
                // The first dictionary carries the token together with the application, version,
                // device, IP and OS values. The second repeats the token, as in the other calls.
                var response = await RestServiceCall<Stream>.GetStream(url, ct, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                        { ApiUriConstants.ApplicationName, ApplicationName },
                        { ApiUriConstants.ApplicationVersion, ApplicationVersion },
                        { ApiUriConstants.DeviceInfo, DeviceInfo },
                        { ApiUriConstants.Ip, Ip },
                        { ApiUriConstants.Os, Os }
                    }, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // The stream is returned unread and undisposed, so the caller owns it and must
                // allow for null on failure.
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
                // For a Stream result, null is the only failure value, so callers must check for
                // it before reading or disposing.
                return null;
            }
        }

        /// <summary>
        /// Gets the next of kin details.
        /// </summary> 
        /// <param name="nokid">The nextofkin id.</param>
        /// <returns>The next of kin details.</returns>
        public async Task<NextOfKinDetails> GetNextOfKinDetails(string nokid, CancellationToken ct)
        {
            try
            {
                // The id is sent as Base64 of its UTF-8 bytes; a null nokid throws inside the try
                // and the method returns null.
                string encodedNextOfKinDetails = Convert.ToBase64String(Encoding.UTF8.GetBytes(nokid));
                // The encoded id is the last segment after api/crew/nextofkin/. For example, an id
                // of "7" is sent as "Nw==".
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/nextofkin/" + encodedNextOfKinDetails);
                NextOfKinDetails nextOfKinDetails = await RestServiceCall<NextOfKinDetails>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return nextOfKinDetails;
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
        /// Reads the FAQ content from the api/content area rather than api/crew, still with the
        /// token header; other failures give null.
        /// </summary>
        public async Task<SeafarerQuestionAndAnswer> GetFAQDetails(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/content/mobilefaqs");
                var response = await RestServiceCall<SeafarerQuestionAndAnswer> .GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Reads api/content/mobileappmessage into MobileAppMessageResponse, with the same token
        /// header and error handling as GetFAQDetails.
        /// </summary>
        public async Task<MobileAppMessageResponse> GetMobileAppMessage(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/content/mobileappmessage");
                var response = await RestServiceCall<MobileAppMessageResponse>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Unlike most reads, this method also turns every WebException into null, so only a
        /// SecurityException can reach the caller.
        /// </summary>
        public async Task<CrewTeamDetail> GetCrewTeamDetails(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/coreandmobilisationinfo");
                CrewTeamDetail data = await RestServiceCall<CrewTeamDetail>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return data;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException)
            {
                // Any WebException ends here as null whatever its message, unlike the
                // exact-message check in GetNextOfKinList.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the next of kin detail.
        /// </summary>
        public async Task<bool> SaveNextOfKinDetail(NextOfKinDetails nextOfKinDetails, CancellationToken ct)
        {
            try
            {
                // The full NextOfKinDetails object is the request body, and the service's answer
                // is read as bool.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/savenextofkin");
                var response = await RestServiceCall<bool>.PostFetchObject(url, nextOfKinDetails, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // False here cannot be told apart from a false answer returned by the service.
                return false;
            }
        }

        /// <summary> 
        /// Gets the relationship types asynchronously. 
        /// </summary> 
        /// <returns>The relationship types.</returns> 
        public async Task<List<RelationshipTypesResponse>> GetRelationshipTypes(CancellationToken ct)
        {
            try
            {
                // The relationship types come back as a list, with the list type named in
                // GetObject and the usual error handling.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/RelationshipTypes");
                List<RelationshipTypesResponse> relationshipTypes = await RestServiceCall<List<RelationshipTypesResponse>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return relationshipTypes;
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
                // Null means the list could not be read, not that it is empty.
                return null;
            }
        }

        /// <summary>
        /// Gets the genders.
        /// </summary>
        /// <returns>The genders.</returns>
        public async Task<List<Lookup>> GetGenders(CancellationToken ct)
        {
            try
            {
                // Gender values are read as generic Lookup items from api/crew/Gender rather than
                // into a dedicated type.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/Gender");
                List<Lookup> genders = await RestServiceCall<List<Lookup>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return genders;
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
        /// Reads the nearest accepted next assignment into AcceptedNextAssignment.
        /// GetNextAssignment(bool, ct) returns the same type from nextassignment/summary.
        /// </summary>
        public async Task<AcceptedNextAssignment> GetNearestAcceptedNextAssignment(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/nearestacceptednextassignment");
                var response = await RestServiceCall<AcceptedNextAssignment>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Reads planned assignments as a List&lt;Assignment&gt; through GetObject with the list
        /// type.
        /// </summary>
        public async Task<List<Assignment>> GetPlannedAssignment(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/plannedassignments");
                var response = await RestServiceCall<List<Assignment>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Same exact-message comparison as in GetNextOfKinList; a WebException with any
                // other wording is rethrown on the next line.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// As in GetCrewTeamDetails, any WebException yields null below, so only a
        /// SecurityException is passed on.
        /// </summary>
        public async Task<CrewDocumentUploadNationalityResponse> GetCrewDocumentUploadNationality(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/crewdocumentuploadnationality");

                CrewDocumentUploadNationalityResponse data = await RestServiceCall<CrewDocumentUploadNationalityResponse>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return data;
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
        /// GetString returns the raw response text, so the content reaches the caller unparsed. A
        /// WebException of any kind becomes null here.
        /// </summary>
        public async Task<string> GetCMSContent(CancellationToken cancellationToken)  
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/content/cmscontent");
                string data = await RestServiceCall<string>.GetString(url, cancellationToken,null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return data;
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
        /// Reads api/content/globalsettings into GlobalSetting. WebException and other failures
        /// both give null, and only SecurityException propagates.
        /// </summary>
        public async Task<GlobalSetting> GetGlobalSetting(CancellationToken cancellationToken)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/content/globalsettings");
                GlobalSetting data = await RestServiceCall<GlobalSetting>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return data;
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
        /// Gets the crew document summary.
        /// </summary>
        /// <returns>The crew document summary.</returns>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<DocumentSummary> GetCrewDocumentSummary(CancellationToken cancellationToken)
        {
            try
            {
                // Same path as GetDocumentSummary, but without the cached query. Exceptions other
                // than SecurityException and WebException end as null here, whereas
                // GetDocumentSummary lets them reach the caller.
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/Crew/documentsummary");
                var response = await RestServiceCall<DocumentSummary>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<AttachmentDetail>> GetServiceAttachmentDetailAsync(string serviceId, CancellationToken cancellationToken)
        {
            // Encoding runs before the try, so a null serviceId throws ArgumentNullException
            // straight to the caller instead of returning null.
            string encodedserviceId = Convert.ToBase64String(Encoding.UTF8.GetBytes(serviceId));
            try
            {
                // The encoded service id follows attachmentdetails/. GetAttachmentDetailAsync uses
                // the same path without this segment.
                var url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/Crew/attachmentdetails/" + encodedserviceId);
                var response = await RestServiceCall<AttachmentDetail>.GetList(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null here covers only failures inside the try, because a null serviceId has
                // already thrown before it.
                return null;
            }
        }

        public async Task<List<AttachmentDetail>> GetAttachmentDetailAsync(CancellationToken cancellationToken)
        {
            try
            {
                // No id segment is added; this is the only difference in the URL from
                // GetServiceAttachmentDetailAsync.
                var url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/Crew/attachmentdetails");
                var response = await RestServiceCall<AttachmentDetail>.GetList(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<AttachmentDetail>> GetAttactmentDetailsById(string[] id, CancellationToken cancellationToken)
        {
            try
            {
                // The ids are posted in the body as an array, not placed in the path, and are not
                // Base64-encoded.
                var url =  string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/Crew/attachmentdetails/Id");
                var response = await RestServiceCall<AttachmentDetail>.PostFetchList(url, id, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // The list comes from PostFetchList with the element type AttachmentDetail, the
                // POST counterpart of GetList.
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

        public async Task<Stream> DownloadAttachment(CancellationToken ct, string ettid, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os)
        {
            try
            {
                // ettid is sent as Base64 of its UTF-8 bytes, like the other path ids in this
                // class.
                string encodedettid = Convert.ToBase64String(Encoding.UTF8.GetBytes(ettid));
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/attachment/{encodedettid}";
                // Same header layout as DownloadMyDocument: the token plus the app and device
                // values, then the token again.
                var response = await RestServiceCall<Stream>.GetStream(url, ct, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                    { ApiUriConstants.ApplicationName, ApplicationName },
                    { ApiUriConstants.ApplicationVersion, ApplicationVersion },
                    { ApiUriConstants.DeviceInfo, DeviceInfo },
                    { ApiUriConstants.Ip, Ip },
                    { ApiUriConstants.Os, Os }
                }, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // As in DownloadMyDocument, the stream is handed to the caller unread, and null
                // signals a failed download.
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

        public async Task<bool> UpdateAttachmentReadDate(AttachmentDetail attachment, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/updateattachmentreaddate";
                // The whole AttachmentDetail is the body, and nothing on it is changed here before
                // sending. The reply is read as bool.
                var response = await RestServiceCall<bool>.PostFetchObject(url, attachment, ct, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // False covers both a false answer from the service and any failure other than the
                // two rethrown types.
                return false;
            }
        }

        public async Task<bool> UpdateAttachmentDownloadDate(AttachmentDetail attachment, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/updateattachmentdownloaddate";
                // Same shape as UpdateAttachmentReadDate, but posting to
                // updateattachmentdownloaddate.
                var response = await RestServiceCall<bool>.PostFetchObject(url, attachment, ct, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // As in the read-date call, false here does not say whether the service refused
                // the update or the call failed.
                return false;
            }
        }

        /// <summary>
        /// Every exception reaches the caller here, including cancellation and those other methods
        /// turn into null. A null result can only come from the service call itself.
        /// </summary>
        public async Task<SeafarerBio> GetSeafarerBio(bool cached, CancellationToken cancellationToken) 
        {
            try
            {
                // A bool interpolates as "True" or "False"; for example, cached = false gives
                // "api/crew/seafarerbio?cached=False".
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/seafarerbio?cached={cached}");
                var response = await RestServiceCall<SeafarerBio>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
            catch (Exception ex)
            {
                // Rethrowing here means cancellation through cancellationToken reaches the caller
                // as an OperationCanceledException rather than as null.
                throw ex;
            }
        }

        /// <summary>
        /// Like GetSeafarerBio, this method passes every exception on rather than returning null.
        /// </summary>
        public async Task<DocumentSummary> GetDocumentSummary(bool cached, CancellationToken cancellationToken)
        {
            try
            {
                // For example, cached = true yields the path api/crew/documentsummary?cached=True.
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/documentsummary?cached={cached}");
                var response = await RestServiceCall<DocumentSummary>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
            catch (Exception ex)
            {
                // Callers of this method must handle every exception type, since none is converted
                // to null.
                throw ex;
            }
        }

        public async Task<Models.Common.Result<List<UserTaskGroup>>>GetTaskSummary(bool cached, CancellationToken cancellationToken)
        {
            try
            {
                // The path lies under api/tasks rather than api/crew. cached is formatted as True
                // or False, like the other cached flags.
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/tasks/details/group?cached={cached}");
                   var response = await RestServiceCall<Models.Common.Result<List<UserTaskGroup>>>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                    // The value comes back wrapped in Models.Common.Result rather than as a bare
                    // list.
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
                // Null here means the call failed, since no Result wrapper is built on this path.
                return null;
            }
        }

        /// <summary>
        /// This overload reads api/crew/currentassignment. GetCurrentAssignment(bool, ct) reads
        /// currentassignment/summary with a cached flag.
        /// </summary>
        public async Task<Assignment> GetCurrentAssignment(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/currentassignment");
                var response = await RestServiceCall<Assignment>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // Null on failures other than SecurityException and WebException, as in the cached
                // overload.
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

        public async Task<PencilledAssignments> GetPencilledAssignmentsByAsnId(string asnId, CancellationToken cancellationToken)
        {
            // Encoding runs before the try, so a null asnId throws ArgumentNullException to the
            // caller instead of returning null.
            string encodedasnId = Convert.ToBase64String(Encoding.UTF8.GetBytes(asnId));
            try
            {
                // The encoded id is concatenated after nandetail/ on the interpolated base string.
                var url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/nandetail/"+encodedasnId);
                var response = await RestServiceCall<PencilledAssignments>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Only failures inside the try give null; a null asnId has already thrown before
                // the try began.
                return null;
            }
        }

        public async Task<List<PayslipDetail>> GetSeafarerPayslipDetail(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/payslip");
                // The call is awaited inside the try, so failures from GetList are handled by the
                // catches below. Returning the task without awaiting it would let them bypass
                // these catches.
                return await RestServiceCall<PayslipDetail>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only the exact not-found message becomes null; any other WebException is passed
                // on.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<PrepaidCardDetail>> GetPrepaidDetail(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/paymentcard");
                // GetList builds the list from PrepaidCardDetail elements, and the awaited call
                // keeps its failures inside this try.
                return await RestServiceCall<PrepaidCardDetail>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Same exact-message check: only this WebException becomes null.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                // Other exceptions, including cancellation, yield null.
                return null;
            }
        }

        public async Task<List<CampanionCard>> GetCampanionCards(string crewId,string cpcId,string statusName, CancellationToken ct)
        {
            try
            {
                // cached=false is fixed in the query. crewId and cpcId are inserted as given, not
                // Base64-encoded. Braces in either value make string.Format throw FormatException,
                // which ends as null.
                string url = string.Format($"{ApiUriConstants.ShipmoneyApiBaseUri}api/CompanionCard/get?crewId={crewId}&CpcId={cpcId}&cached=false");
                // The list comes from ShipmoneyApiBaseUri rather than WebFrameworkApiBaseUri, with
                // CampanionCard as the element type passed to GetList.
                return await RestServiceCall<CampanionCard>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only the exact not-found message becomes null.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike DownloadMyDocument and DownloadAttachment, the id comes before ct in this
        /// parameter list, so callers that pass arguments by position must follow this order.
        /// </summary>
        public async Task<Stream> DownloadPayslip(string ettid, CancellationToken ct,
            string ApplicationName,
            string ApplicationVersion,
            string DeviceInfo,
            string Ip,
            string Os)
        {
            try
            {
                // ettid is sent as Base64 of its UTF-8 bytes.
                string encodedettid = Convert.ToBase64String(Encoding.UTF8.GetBytes(ettid));
                // The encoded id is the last segment after api/crew/downloadpayslip/.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/downloadpayslip/" + encodedettid);
                var response = await RestServiceCall<Stream>.GetStream(url, ct, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                        { ApiUriConstants.ApplicationName, ApplicationName },
                        { ApiUriConstants.ApplicationVersion, ApplicationVersion },
                        { ApiUriConstants.DeviceInfo, DeviceInfo },
                        { ApiUriConstants.Ip, Ip },
                        { ApiUriConstants.Os, Os }
                    }, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null means no stream was obtained; callers must check for it before reading.
                return null;
            }
        }

        public async Task<bool> EmailPayslip(EmailPayslipDetail payslip, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/emailpayslip");
                // The EmailPayslipDetail object is the request body, and the reply is read as
                // bool.
                var response = await RestServiceCall<bool>.PostFetchObject(url, payslip, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // False can mean either a failure or a false answer from the service.
                return false;
            }
        }

        public async Task<List<Currency>> GetCurrency(CancellationToken ct)
        {
            try
            {
                // Currency values come from the api/reference area, and GetList builds the list
                // from Currency elements.
                string url = string.Format($"{ApiUriConstants.WebFrameworkApiBaseUri}api/reference/currency");
                var response = await RestServiceCall<Currency>.GetList(url, ct, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<ServiceDetail>> GetServiceDetailsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The URL is built by plain interpolation without string.Format, and the path
                // api/crew/expense/assignment returns ServiceDetail items.
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/expense/assignment";
                var response = await RestServiceCall<ServiceDetail>.GetList(url, cancellationToken, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Assignment> GetNextAssignmentById(string id, CancellationToken cancellationToken)
        {
            try
            {
                // Encoding runs inside the try here, so a null id returns null, unlike
                // GetPencilledAssignmentsByAsnId, which encodes before its try.
                string encodedid = Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
                // For example, an id of "12" gives the path api/crew/assignment/MTI=.
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/assignment/{encodedid}";
                var response = await RestServiceCall<Assignment>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only the exact not-found message becomes null; other WebExceptions reach the
                // caller.
                if(webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<ClientCompany> GetClientBrandInfo(CancellationToken cancellationToken)
        {
            try
            {
                // cached=false is fixed in the URL, so this call never asks for a cached copy.
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/clientbranding?cached=false";
                var response = await RestServiceCall<ClientCompany>.GetObject(url, cancellationToken, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only the exact not-found message becomes null.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<string> GetClientBrandData(string storyId, string token, CancellationToken cancellationToken)
        {
            try
            {
                // storyId and token are placed in the URL as given.
                var url = $"{ApiUriConstants.CmsBaseUri}v2/cdn/stories/{storyId}?token={token}";
                // The token parameter in the query string is a separate value from
                // _securityService.Token, which is still sent in the header dictionary.
                var response = await RestServiceCall<string>.GetString(url, cancellationToken, null, new Dictionary<string, string>() {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null on any failure other than the two rethrown types; a successful call returns
                // the raw text unparsed.
                return null;
            }
        }

        public async Task<List<GatewayAirport>> GetGatewayAirport(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/airportdetails");
                // GatewayAirport is the element type passed to GetList.
                var response = await RestServiceCall<GatewayAirport>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return response;
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only the exact not-found message becomes null.
                if (webEx.Message == "The web service resource not found on server")
                {
                    return null;
                }
                throw webEx;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Stream> DownloadContract(CancellationToken ct, string fileName, string ApplicationName, string ApplicationVersion, string DeviceInfo, string Ip, string Os)
        {
            try
            {
                // fileName is sent as Base64 of its UTF-8 bytes.
                string encodedfileName = Convert.ToBase64String(Encoding.UTF8.GetBytes(fileName));
                // The encoded file name follows api/crew/contractdocument/.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/contractdocument/" + encodedfileName);
                var response = await RestServiceCall<Stream>.GetStream(url, ct, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                        { ApiUriConstants.ApplicationName, ApplicationName },
                        { ApiUriConstants.ApplicationVersion, ApplicationVersion },
                        { ApiUriConstants.DeviceInfo, DeviceInfo },
                        { ApiUriConstants.Ip, Ip },
                        { ApiUriConstants.Os, Os }
                    }, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null means no stream was obtained.
                return null;
            }
        }

        /// <summary>
        /// Get crew profile checklist.
        /// </summary>
        /// <returns>crew profile checklist.</returns>
        public async Task<CrewProfile> GetCrewProfileCheckList(bool cached, CancellationToken ct)
        {
            try
            {
                // The interpolation is inside the concatenated argument, so for cached = false the
                // path ends in crewprofile?cached=False.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/crewprofile?cached={cached}");
                var response = await RestServiceCall<CrewProfile>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null covers every failure other than the two rethrown types.
                return null;
            }
        }

        /// <summary>
        /// gets the nan assignments summary list.
        /// </summary>
        /// <returns>The nan summary list.</returns>
        /// <param name="ct">Ct.</param>
        public async Task<List<PencilledAssignments>> GetNANSummaryList(bool cached, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/nanassignments/summary?cached={cached}");
                // The GetList call is awaited, so its failures stay inside this try and the
                // catches below apply to them.
                return await RestServiceCall<PencilledAssignments>.GetList(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Reads currentassignment/summary. The overload without cached reads
        /// api/crew/currentassignment.
        /// </summary>
        public async Task<Assignment> GetCurrentAssignment(bool cached, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/currentassignment/summary?cached={cached}");
                // For example, cached = true requests
                // api/crew/currentassignment/summary?cached=True.
                return await RestServiceCall<Assignment>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<AcceptedNextAssignment> GetNextAssignment(bool cached, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/nextassignment/summary?cached={cached}");
                // Returns the same AcceptedNextAssignment type as
                // GetNearestAcceptedNextAssignment, from a different path and with a cached flag.
                return await RestServiceCall<AcceptedNextAssignment>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<bool> UpdateTaxDetail(Dictionary<string, object> Params, CancellationToken ct)
        {
            try
            {
                // The caller's dictionary is the body posted to the taxcode update path, and the
                // answer is read as bool.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/Crew/detail/taxcode/update");
                var response = await RestServiceCall<bool>.PostFetchObject(url, Params, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // False covers a refusal and any failure that is neither a SecurityException nor a
                // WebException.
                return false;
            }

        }

        public async Task<bool> UpdateSocialSecurityDetail(UpdateSocialSecurityCode Params, CancellationToken ct)
        {
            try
            {
                // Unlike UpdateTaxDetail, the body here is a typed UpdateSocialSecurityCode rather
                // than a dictionary.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/Crew/detail/socialsecuritycode/update");
                var response = await RestServiceCall<bool>.PostFetchObject(url, Params, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Models.Common.Result<CrwPicsRequest>> UploadCrewProfilePhoto(CrwPicsRequest crwPicsRequest, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/profile/picture/add");
                // The reply is a Result wrapper around CrwPicsRequest, the same type as the
                // request body.
                var response = await RestServiceCall<Models.Common.Result<CrwPicsRequest>>.PostFetchObject(url, crwPicsRequest, ct, null, new Dictionary<string, string>() { 
                         { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<VaccineProvider>> GetVaccineProvider(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/reference/CovidVaccineProvider");
                // The provider list is read as List<VaccineProvider> through GetObject from the
                // api/reference area.
                var response = await RestServiceCall<List<VaccineProvider>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<VaccineType>> GetVaccineType(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/reference/CovidVaccineType");
                // Same pattern as GetVaccineProvider, with the CovidVaccineType path and result
                // type.
                var response = await RestServiceCall<List<VaccineType>>.GetObject(url, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<AirportDetails>> GetInternationalAirportListByCountry(string country, CancellationToken ct)
        {
            try
            {
                // country goes into the path as given, not Base64-encoded. A '{' or '}' in it
                // makes string.Format throw FormatException, and the method returns null.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/reference/airport/{country}");
                var airport = await RestServiceCall<List<AirportDetails>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return airport;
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

        public async Task<AirportUpdateResponse> UpdateInternationalAirport(Dictionary<string, object> airportCode, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/airportdetails/update");
                // The dictionary named airportCode is the body. The reply is typed
                // AirportUpdateResponse, and null means failure.
                var response = await RestServiceCall<AirportUpdateResponse>.PostFetchObject(url, airportCode, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<bool> UpdatePlaceOfBirth(Dictionary<string, object> placeOfBirth, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/placeofbirth/update");
                // The place-of-birth dictionary is the body; the reply is read as bool, and other
                // failures give false.
                var response = await RestServiceCall<bool>.PostFetchObject(url, placeOfBirth, ct, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        /// <summary>
        /// Gets the legacy appraissal list.
        /// </summary>
        /// <returns>The legacy appraisal list.</returns>
        /// <param name="ct">Ct.</param>
        public async Task<List<AppraisalLegacy>> GetLegacyAppraisal(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/appraisal/legacy");
                // The legacy appraisal list has no cached flag, unlike GetAppraisal.
                return await RestServiceCall<List<AppraisalLegacy>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Gets the appraisal.
        /// </summary>
        public async Task<List<Appraisal>> GetAppraisal(bool cached, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + $"api/crew/appraisal?cached={cached}");
                // For example, cached = false requests api/crew/appraisal?cached=False.
                return await RestServiceCall<List<Appraisal>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Gets all the marital status.
        /// </summary>
        /// <returns>All the marital status.</returns>
        /// <param name="ct">The Cancellation Token.</param>
        public async Task<List<MaritalStatus>> GetAllMaritalStatus(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/maritalstatus");
                // Marital status values come back as List<MaritalStatus>, while
                // UpdateMaritalStatus posts a dictionary to a separate path.
                return await RestServiceCall<List<MaritalStatus>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
        /// Updates the marital status.
        /// </summary>
        public async Task<bool> UpdateMaritalStatus(Dictionary<string, object> statusId, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/detail/maritalstatus/update");
                // The statusId dictionary is the body, and the reply is read as bool.
                var response = await RestServiceCall<bool>.PostFetchObject(url, statusId, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        /// <summary>
        /// Posts to the same endpoint as UpdatePhysicalCharacteristics(PhysicalCharacteristics,
        /// ...). This overload sends a raw dictionary and reduces the answer to bool, returning
        /// false on other exceptions.
        /// </summary>
        public async Task<bool> UpdatePhysicalCharacteristics(Dictionary<string, object> physicalCharacteristics, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/physicalcharacteristics/update");
                var response = await RestServiceCall<bool>.PostFetchObject(url, physicalCharacteristics, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<LookupDto>> GetAllHairColor(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/haircolour");
                // Hair colour values are read as LookupDto items; the eye-colour and blood-group
                // methods below follow the same pattern with their own paths.
                return await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<LookupDto>> GetAllEyeColor(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/eyecolour");
                // Same as GetAllHairColor, but for api/reference/eyecolour.
                return await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<LookupDto>> GetAllBloodGroup(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/bloodgroup");
                // Same as GetAllHairColor, but for api/reference/bloodgroup.
                return await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<List<LookupDto>> GetStates(string countryId, CancellationToken ct)
        {
            try
            {
                // countryId is appended as given. Because the URL then passes through
                // string.Format with no arguments, a '{' or '}' in countryId throws
                // FormatException, and the method returns null.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/statecodes/" + countryId);
                List<LookupDto> status = await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return status;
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
        /// ct comes first in this method's parameters, ahead of onlyIsActive.
        /// </summary>
        public async Task<List<BankDetails>> GetBankDetailsList(CancellationToken ct, bool onlyIsActive)
        {
            try
            {
                // The bool is appended with its default formatting; for example, onlyIsActive =
                // true gives "api/crew/bank/account/True".
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/bank/account/"+ onlyIsActive);
                // The whole List<BankDetails> type is given to GetObject.
                List<BankDetails> status = await RestServiceCall<List<BankDetails>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return status;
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

        public async Task<List<LookupDto>> GetBankCodeTypeOne(CancellationToken ct)
        {
            try
            {
                // The trailing 1 is the only difference from GetBankCodeTypeTwo, which requests
                // type 2.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/AllotmentBankCodeType/1");
                List<LookupDto> status = await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return status;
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

        public async Task<List<LookupDto>> GetBankCodeTypeTwo(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/AllotmentBankCodeType/2");
                // Requests bank code type 2; GetBankCodeTypeOne requests type 1 and is otherwise
                // identical.
                List<LookupDto> status = await RestServiceCall<List<LookupDto>>.GetObject(url, ct, null, new Dictionary<string, string>() { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                return status;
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

        public async Task<IBANValidateResponse> ValidateIBANNumber(IBANNoValidateRequest ibanRequest, CancellationToken ct)
        {
            try
            {
                // Uses ShipsureMaintainerAPIBaseUri rather than WebFrameworkApiBaseUri, with the
                // same token header.
                string url = string.Format(ApiUriConstants.ShipsureMaintainerAPIBaseUri + "api/CompanyMaintainer/ValidateIBANNumber");
                // The IBANNoValidateRequest is the body, and the reply is read as
                // IBANValidateResponse; null on other failures.
                var response = await RestServiceCall<IBANValidateResponse>.PostFetchObject(url, ibanRequest , ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<IBANValidateResponse> ValidateIBANNumbeAndUpdateSouceTable(IBANNoValidateRequest ibanRequest, CancellationToken ct)
        {
            try
            {
                // Same base URI and request type as ValidateIBANNumber, but a different endpoint.
                string url = string.Format(ApiUriConstants.ShipsureMaintainerAPIBaseUri + "api/CompanyMaintainer/ValidateIBANNumbeAndUpdateSouceTable");
                var response = await RestServiceCall<IBANValidateResponse>.PostFetchObject(url, ibanRequest, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<AddBankResponse> SaveBankDetails(AddBankRequest addBankRequest, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/bank/account/add");
                // Adds a bank account on the WebFramework base, while the IBAN checks go to
                // ShipsureMaintainerAPIBaseUri. No calling order between them is enforced in this
                // class.
                var response = await RestServiceCall<AddBankResponse>.PostFetchObject(url, addBankRequest, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<bool> UpdateIBANSourceMatchKeyId(IbanSourceTableUpdateRequest tableUpdateRequest, CancellationToken ct)
        {
            try
            {
                // Also goes to ShipsureMaintainerAPIBaseUri. False on other exceptions cannot be
                // told apart from a false answer.
                string url = string.Format(ApiUriConstants.ShipsureMaintainerAPIBaseUri + "api/CompanyMaintainer/UpdateIBANSourceMatchKeyId");
                var response = await RestServiceCall<bool>.PostFetchObject(url, tableUpdateRequest,ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Appraisal> SaveAppraisalAccepted(AppraisalRequest seafarerAgreedOnMetaData, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/appraisal/accept");
                // Accept and reject both send AppraisalRequest as the body and read Appraisal as
                // the reply; only the last path segment differs.
                var response = await RestServiceCall<Appraisal>.PostFetchObject(url, seafarerAgreedOnMetaData, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Appraisal> SaveAppraisalRejected(AppraisalRequest seafarerAgreedOnMetaData, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/appraisal/reject");
                // The reject path mirrors SaveAppraisalAccepted.
                var response = await RestServiceCall<Appraisal>.PostFetchObject(url, seafarerAgreedOnMetaData, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<JotFormResponse> GetJotFormById(string Id, CancellationToken ct)
        {
            try
            {
                // Id is appended as given, not Base64-encoded.
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/reference/jotformForms/"+ Id);
                // A brace in Id would make string.Format throw FormatException, which the general
                // catch turns into null.
                var response = await RestServiceCall<JotFormResponse>.GetObject(url, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Stream> DownloadiOSWalletFile(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/iospass");
                // Only the token is sent; the app and device dictionary used by the other
                // downloads is null here.
                var response = await RestServiceCall<Stream>.GetStream(url, ct, null, new Dictionary<string, string>() { 
                        {ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // The stream belongs to the caller and is null when the download fails.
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

        public async Task<string> GetAndroidWallerURL(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/crew/androidpass");
                // GetObject is used here with string as T, unlike GetCMSContent and
                // GetClientBrandData, which use GetString.
                var response = await RestServiceCall<string>.GetObject(url, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<VLoyaltyUrlResponse> GetCrewVLoyaltyUrl(CancellationToken ct, string crewId)
        {
            try
            {
                // crewId is appended as given. The first dictionary carries the loyalty API key,
                // and the second carries the token.
                string url = string.Format(ApiUriConstants.VLoyaltyBaseUri + "api/User/session?crewId=" + crewId);
                var response = await RestServiceCall<VLoyaltyUrlResponse>.GetObject(url, ct, new Dictionary<string, string>() { { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } }, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<VLoyaltyCrewRegistrationStatusResponse> GetCrewVLoyaltyRegistrationStatus(bool cached, CancellationToken ct, string crewId)
        {
            try
            {
                // crewId is concatenated into the query before string.Format runs, so a brace in
                // it throws FormatException and the method returns null.
                string url = string.Format(ApiUriConstants.VLoyaltyBaseUri + "api/User?crewId=" + crewId + $"&cached ={cached}");
                // Same header layout as GetCrewVLoyaltyUrl: API key first, then token.
                var response = await RestServiceCall<VLoyaltyCrewRegistrationStatusResponse>.GetObject(url, ct, new Dictionary<string, string>() { 
                        { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } }, new Dictionary<string, string>() { 
                            { ApiUriConstants.AuthorizationHeader, _securityService.Token
                        } });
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
        /// Gets the crew vLoyalty Access.
        /// </summary>
        /// <param name="cached">Whether memory cache is required or not.</param>
        /// <param name="ct">CancellationToken</param>
        /// <returns>The vLoyalty Access.</returns>
        public async Task<VLoyaltyAccessResponse> GetCrewVLoyaltyAccess(bool cached, CancellationToken ct)
        {
            try
            {
                string url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/vloyalty/access?cached ={cached}";
                // The URL is interpolated directly without string.Format, and the cached flag is
                // formatted as True or False.
                var response = await RestServiceCall<VLoyaltyAccessResponse>.GetObject(url, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Result<string>> SaveCompanionCardRequest(CompanionRequest companionCardRequest, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.ShipmoneyApiBaseUri + $"api/CompanionCard/request");
                // A new request is posted as a CompanionRequest to ShipmoneyApiBaseUri, and a
                // Result<string> wrapper is read back.
                var response = await RestServiceCall<Result<string>>.PostFetchObject(url, companionCardRequest, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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
                // Null means the request could not be confirmed.
                return null;
            }
        }

        public async Task<Result<string>> UpdateCompanionCardRequest(CompanionCardUpdateRequest updateRequest,CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.ShipmoneyApiBaseUri + $"api/CompanionCard/updateDetails");
                // Updating uses PUT, while creating uses POST and cancelling uses PATCH on the
                // same controller.
                var response = await RestServiceCall<Result<string>>.PutFetchObject(url, updateRequest, ct, null, new Dictionary<string, string>() {
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<Result<string>> CancelCompanionCardRequest(Dictionary<string, string> request, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.ShipmoneyApiBaseUri + $"api/CompanionCard/userCancel");
                // PATCH with a string-to-string dictionary as the body.
                var response = await RestServiceCall<Result<string>>.PatchFetchObject(url, request, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<int> GetMaxCompanionCardAllowed(CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.ShipmoneyApiBaseUri + $"api/CompanionCard/get/max");
                var response = await RestServiceCall<int>.GetObject(url, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // An int reply is returned as is; failures other than the two rethrown types
                // become 0 below.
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
                // Returns 0 on any other exception, so a failed call reads the same as a limit of
                // zero.
                return 0;
            }
        }

        public async Task<SafetyObservationDropdownVisibilty> GetSafetyObservationDropdownVisibility(CancellationToken ct)
        {
            try
            {
                // Reads from DevsSharedApiBaseUri. GetGlobalSetting reads a different
                // globalsettings endpoint on the WebFramework base.
                string url = string.Format(ApiUriConstants.DevsSharedApiBaseUri + $"api/v1/SharedAPI/GetGlobalSettings");
                var response = await RestServiceCall<SafetyObservationDropdownVisibilty>.GetObject(url, ct, null, new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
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

        public async Task<VloyaltyTermsAndConditions>GetVloyaltyTermsAndConditions(string crewId, string termsAcceptedVersion, string company, CancellationToken ct)
        {
            try
            {
                // All three values go into the query as given, without escaping or Base64.
                string url = $"{ApiUriConstants.VLoyaltyBaseUri}api/TermsAndConditions?TermsAcceptedVersion={termsAcceptedVersion}&Company={company}&CrewId={crewId}";
                // The API key dictionary goes first and the token dictionary second, the same
                // layout as the other VLoyaltyBaseUri calls.
                var response = await RestServiceCall<VloyaltyTermsAndConditions>.GetObject(url, ct, new Dictionary<string, string>() { 
                        { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } , 
                        }, 
                        new Dictionary<string, string>() { 
                            { ApiUriConstants.AuthorizationHeader, _securityService.Token } 
                        });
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

        public async Task<VloyaltyTermsAndConditions>SaveVloyaltyTermsAndConditions(VloyaltyTermsAndConditions request, CancellationToken ct)
        {
            try
            {
                string url = $"{ApiUriConstants.VLoyaltyBaseUri}api/TermsAndConditions";
                // Posts to the loyalty base with the API key in the first dictionary and the token
                // in the second.
                var response = await RestServiceCall<VloyaltyTermsAndConditions>.PostFetchObject(url, request, ct, 
                    new Dictionary<string, string>() { 
                        { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } 
                    }, 
                    new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } 
                    });
                // The reply is read back as VloyaltyTermsAndConditions, the same type as the
                // request.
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

        public async Task<string> UploadDocumentAttachment(string obj, CancellationToken ct)
        {
            try
            {
                string url = $"{ApiUriConstants.DocumentAttachmentApiBaseUri}api/Document/V1/UploadDocument";
                // obj is a string posted as the body, and the reply is read as string; null on
                // other failures.
                string response = await RestServiceCall<string>.PostFetchObject(url, obj, ct, 
                    new Dictionary<string, string>() { 
                        { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } }, 
                    new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } 
                    });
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

        public async Task<string> CheckRunwayAvailability(string setId, CancellationToken ct)
        {
            try
            {
                // setId is interpolated into the path as given, with no Base64 encoding.
                string url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/mobilisationrunway/status/{setId}";
                string response = await RestServiceCall<string>.GetObject(url, 
                    ct, new Dictionary<string, string>() { 
                        { ApiUriConstants.xApiKey, ApiUriConstants.VLoyaltyApiKey } 
                    }, 
                    new Dictionary<string, string>() { 
                        { ApiUriConstants.AuthorizationHeader, _securityService.Token } 
                    });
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
        /// Saves the crew Integration with FreshDesk SAP.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="ct">Ct.</param>
        public async Task<string> SaveCrewFreshDesk(Dictionary<string, object> data, CancellationToken ct)
        {
            try
            {
                string url = string.Format(ApiUriConstants.HelpdeskSyncBaseUri + "api/SyncIndividualCrew?code=");
                // No headers are sent: both dictionaries are null, so the token is not attached.
                var response = await RestServiceCall<string>.PostFetchObject(url, data, ct, null, null);
                // The reply string is returned without inspection.
                return response;
            }
            catch (Exception)
            {
                // Every exception ends as null here, including SecurityException and WebException,
                // which the other methods pass on.
                return null;
            }
        }

        public async Task<List<BriefDetail>> GetBriefingDetailsForService(string setId, CancellationToken ct)
        {
            try
            {
                // setId is inserted into the path as given, not Base64-encoded.
                string url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/crew/GetBriefing/{setId}";
                var response = await RestServiceCall<BriefDetail>.GetList(url, ct, null, new Dictionary<string, string>() { 
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token } });
                // BriefDetail is the element type passed to GetList; null on other failures.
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

        #endregion
    }
}
