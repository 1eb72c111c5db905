/*
 * Wraps the document endpoints of three backend APIs (document, web framework and document
 * attachment) behind one service. Each method builds a URL from an ApiUriConstants base address
 * and a fixed route, attaches the current authorization token as a header, and hands the request
 * and deserialization to RestServiceCall or RestServiceCallFileTransfer. The only shared state is
 * the injected security service, whose Token is read again on every call. Security and web
 * exceptions reach the caller. Most methods also rethrow a gateway timeout, and other failures
 * become null or false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using EvraTo.Mobile.Seafarer.Models;
using static EvraTo.Mobile.Seafarer.Services.Helpers.ApiUriConstants;
using System.Collections.Generic;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using System.Security;
using Newtonsoft.Json;
using System.Net.Http;
using System.IO;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Stateless apart from the security service, so one instance can serve repeated calls; each
    /// method makes one independent HTTP request.
    /// </summary>
    public class DocumentService : IDocumentService
    {
        /// <summary>
        /// Supplies the bearer value for every request; only its Token property is used, and it is
        /// read per call rather than cached here.
        /// </summary>
        private readonly ISecurityService _securityService;

		/// <summary>
		/// The token is not captured here, so a token refreshed later in the security service is
		/// picked up by the next request without rebuilding this object.
		/// </summary>
		public DocumentService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        /// <summary>
        /// Fetches the crew document master list; unlike most methods here, a gateway timeout is
        /// not rethrown but returns null like any other non-web failure.
        /// </summary>
        public async Task<List<DocumentTypeResponses>> GetDocumentTypes
        (CancellationToken ct)
        {
            try
            {
                // string.Format gets only one already-built string, so it just returns that text.
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/document/getcrewdocumentmasterlist/true");

                // The null argument is passed in the slot before the header dictionary in every
                // call in this class; the dictionary carries the only header set here.
                var response = await RestServiceCall<List<DocumentTypeResponses>>.GetObject(url, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

                return response;

            }
             catch (System.Security.SecurityException secEx)
            {
                // Rethrowing lets callers tell an authorization problem apart from a plain
                // failure, which would otherwise be masked as null by the last catch.
                throw secEx;
            }
            catch (WebException webEx)
            {
                throw webEx;
            }
            catch (Exception)
            {
                // Any other exception, including deserialization errors, is swallowed, so callers
                // must treat null as "request failed".
                return null;
            }
        }

        /// <summary>
        /// DocType is inserted into the path as given, so any escaping it needs is the caller's
        /// job; for example DocType "PASS" yields ".../getdocumentattribute/PASS?cached=false".
        /// </summary>
        public async Task<DocumentDetailsResponse> GetDocumentDetails
        (CancellationToken ct, string DocType)
        {
            try
            {
                // cached=false is fixed in the query, so every call asks the server for fresh
                // attributes.
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/document/getdocumentattribute/" + DocType + "?cached=false");

                var response = await RestServiceCall<DocumentDetailsResponse>.GetObject(url, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
		/// Sends the raw file stream with fileName and the Params form values through the
		/// file-transfer helper, unlike the overload below that posts a request object as the body.
		/// </summary>
		public async Task<UploadCrewDocumentResponse> UploadCrewDocument(Stream file, string fileName, Dictionary<string, string> Params, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/upload/UploadCrewDocumentCloud");

                var response = await RestServiceCallFileTransfer<UploadCrewDocumentResponse>.PostFileFetchObject(url, ct, file, fileName, Params, null, new Dictionary<string, string>{

                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                // HttpStatusCode.GatewayTimeout.ToString() is "GatewayTimeout", so this matches
                // only when the helper reports a 504 with exactly that message text; any other
                // message falls through to null.
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }


        }

		/// <summary>
		/// The only method without a try block, so every exception, a gateway timeout included,
		/// reaches the caller unchanged.
		/// </summary>
		public async Task<Stream> GetCloudDocDirect(Dictionary<string, string> Params, CancellationToken ct)
		{
            string url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/document/GetCloudDocument");

            // Params are posted and the raw response stream is returned instead of a deserialized
            // object.
            var response = await RestServiceCallFileTransfer<Stream>.PostFetchStream(url, Params, ct, null, new Dictionary<string, string>{

                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

            return response;
    }

		/// <summary>
		/// Same method name as the stream upload but posts the UploadDocumentRequest to the web
		/// framework API rather than the document API.
		/// </summary>
		public async Task<UploadCrewDocumentResponse> UploadCrewDocument(UploadDocumentRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/document/crewdocument");

                var response = await RestServiceCall<UploadCrewDocumentResponse>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }

		/// <summary>
		/// Posts attachment data as an object body to the document API; the result type is shared
		/// with the crew document uploads.
		/// </summary>
		public async Task<UploadCrewDocumentResponse> UploadCrewAttachment(UploadAttachmentRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/upload/crewdocument/attachment");

                var response = await RestServiceCall<UploadCrewDocumentResponse>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }

		/// <summary>
		/// Posts the same request type as the web framework overload of UploadCrewDocument, but to
		/// the document API's record route.
		/// </summary>
		public async Task<UploadCrewDocumentResponse> UploadCrewDocumentWithoutScan(UploadDocumentRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/upload/crewdocument/record");

                var response = await RestServiceCall<UploadCrewDocumentResponse>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }

		/// <summary>
		/// Follows the shared upload pattern: null on an ordinary failure, exception on security,
		/// web or gateway-timeout errors.
		/// </summary>
		public async Task<UploadCrewDocumentResponse> UploadCovidVaccineDocument(UploadCovidDocumentRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentApiBaseUri + "api/upload/crewdocument/vaccine");

                var response = await RestServiceCall<UploadCrewDocumentResponse>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }
		
		/// <summary>
		/// Takes prebuilt multipart content, so the caller assembles the form parts; it targets the
		/// document attachment API, whose V1 route names UploadDocumentV2.
		/// </summary>
		public async Task<CloudDocumentUploadResponse> UploadCrewDocumentAttachment(MultipartFormDataContent request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentAttachmentApiBaseUri + "api/Document/V1/UploadDocumentV2");

                // The multipart helper is used instead of PostFetchObject so the content is sent
                // as form data rather than serialized as JSON.
                var response = await RestServiceCall<CloudDocumentUploadResponse>.PostMultipartFormDataFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }
		
		/// <summary>
		/// The id is appended to the path as given; for id "42" the route ends in
		/// "deletecrewdocument/42".
		/// </summary>
		public async Task<UpdateResponse<bool>> DeleteCrewDocument(string id, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/document/deletecrewdocument/" + id);

                // An empty dictionary is posted as the body because the helper needs a payload
                // even though the id travels in the URL.
                var response = await RestServiceCall<UpdateResponse<bool>>.PostFetchObject(url, new Dictionary<string, string>(), ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return null;
            }

        }
		
		/// <summary>
		/// Both values go into the query string unescaped, so characters such as '&amp;' or '=' in
		/// them would change the parameters the server sees.
		/// </summary>
		public async Task<List<CloudEntityExtensionDetail>> GetAllowedExtension(string etxId, string tableName, CancellationToken ct)
		{
			try
			{
				var url = string.Format(ApiUriConstants.DocumentAttachmentApiBaseUri + "api/Document/V1/GetAllowedExtension?etxId="+etxId+"&tableName="+tableName );

				// GetList is typed by the element type, so the helper builds the List itself,
				// unlike the other calls that name the full response type.
				var response = await RestServiceCall<CloudEntityExtensionDetail>.GetList(url, ct, null,
				   new Dictionary<string, string>
				   {
					   { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
				   });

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
			catch (Exception ex)
			{
				if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
				{
					throw ex;
				}
				else
					return null;
			}

		}
		
		/// <summary>
		/// Returns false both when the server answers false and when a non-timeout exception
		/// occurs, so callers cannot tell those apart.
		/// </summary>
		public async Task<bool> UpdateCrewDocumentMetadata(UpdateDocumentMetadataRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.DocumentAttachmentApiBaseUri + "api/Document/V1/UpdateDocumentMetadata");

                // The response is deserialized straight to bool, so the server is expected to
                // return a bare true or false.
                var response = await RestServiceCall<bool>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    throw ex;
                }
                else
                    return false;
            }

        }

		/// <summary>
		/// Archives through the web framework API; the bool result follows the same
		/// false-on-failure rule as UpdateCrewDocumentMetadata.
		/// </summary>
		public async Task<bool> ArchiveCrewDoc(CrewDocArchiveRequest request, CancellationToken ct)
		{
            try
            {
                var url = string.Format(ApiUriConstants.WebFrameworkApiBaseUri + "api/document/archivecrewdocument");

                var response = await RestServiceCall<bool>.PostFetchObject(url, request, ct, null,
                   new Dictionary<string, string>
                   {
                       { ApiUriConstants.AuthorizationHeader, _securityService.Token} //Authorization token
                   });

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
            catch (Exception ex)
            {
                if (ex.Message == HttpStatusCode.GatewayTimeout.ToString())
                {
                    // Rethrowing here lets the caller react to a gateway timeout, which would
                    // otherwise look like a normal false result.
                    throw ex;
                }
                else
                    return false;
            }

        }
	}
}
