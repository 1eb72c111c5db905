/*
 * Fetches content for the app from remote endpoints: CMS pages and items, raw CMS story text,
 * guidance, menus, terms and conditions and the runway base URI. Each method builds a URL, almost
 * always under WebFrameworkApiBaseUri, and passes it to RestServiceCall with an authorization
 * header that carries the security service's Token, read at the moment of the call. Every method
 * passes SecurityException and WebException on to the caller and turns any other exception into a
 * null result, so callers must treat null as a failed request. The only shared state is the
 * injected security service, so calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    /// <summary>
    /// Holds no per-request state. Because each request reads the token again, a token that is
    /// refreshed between calls is used without rebuilding this service.
    /// </summary>
    public class ContentService : IContentService
    {
        private readonly ISecurityService _securityService;

        public ContentService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        /// <summary>
        /// Requests one page of content for a menu, passing the arguments into the query unchanged.
        /// For example, menuId 3, pageNo 2 and pageSize 20 give
        /// ...cmscontent?pageSize=20&amp;pageNumber=2&amp;menuId=3. No range check is made, so zero
        /// or negative values are sent as they are.
        /// </summary>
        public async Task<PagedList<CrwContentManagementData>> GetCmsContent(int menuId, int pageNo, int pageSize, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/cmscontent?pageSize={pageSize}&pageNumber={pageNo}&menuId={menuId}";

                var response = await RestServiceCall<PagedList<CrwContentManagementData>>
                                .GetObject(url, ct, null,
                                    new Dictionary<string, string> { { ApiUriConstants.AuthorizationHeader, _securityService.Token } });

                return response;
            }
            catch (System.Security.SecurityException secEx)
            {
                // Security failures go to the caller rather than becoming null, so an expired or
                // refused token can be handled apart from other errors.
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Network failures are likewise passed on instead of being reported as null.
                throw webEx;
            }
            catch (Exception)
            {
                // Any other exception becomes null, including a cancellation if it surfaces as an
                // exception, so callers cannot tell these cases apart from an empty answer.
                return null;
            }
        }

        public async Task<CrwContentManagementData> GetCmsContentItemById(string id, CancellationToken ct)
        {
            try
            {
                // The id is sent Base64-encoded from its UTF-8 bytes, so "abc" becomes "YWJj". A
                // null id makes GetBytes throw ArgumentNullException, which the general catch
                // turns into a null result.
                var encodedId = Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/cmscontent/item?encodedId={encodedId}";

                var response = await RestServiceCall<CrwContentManagementData>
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
        /// Unlike the other methods, this one targets CmsBaseUri and returns the body as a plain
        /// string, leaving parsing to the caller. The CMS token and cdnHash travel as the query
        /// parameters token and cv. The app's own security token is still added as the
        /// authorization header.
        /// </summary>
        public async Task<string> GetCmsDetails(string id, string token, string cdnHash, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.CmsBaseUri}v2/cdn/stories/{id}?token={token}&cv={cdnHash}";
                var response = await RestServiceCall<string>.GetString(url, ct, null,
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

        public async Task<CmsGuidance> GetDocumentCMSGuidance(string documentId, CancellationToken ct)
        {
            try
            {
                // documentId is appended by concatenation. A null documentId becomes an empty
                // value, giving ...document?documentId= with nothing after it.
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/guidance/document?documentId=" + documentId;
                var response = await RestServiceCall<CmsGuidance>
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

        public async Task<CmsGuidance> GetHelpCMSGuidance(string pageName, CancellationToken ct)
        {
            try
            {
                // pageName is appended the same way, so a null page name is sent as an empty
                // parameter.
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/guidance/app?pageName=" + pageName;
                var response = await RestServiceCall<CmsGuidance>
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
        /// Takes no arguments and returns the menu entries as LookupDto items. A failure other than
        /// a security or network error gives null, not an empty list.
        /// </summary>
        public async Task<List<LookupDto>> GetMenuCMS(CancellationToken ct)
        {

            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/cmsmenu";

                var response = await RestServiceCall<List<LookupDto>>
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
        /// Reads the menu configuration endpoint and deserializes it into
        /// ExpenseModuleAvaialability. Callers should check for null before reading any flags.
        /// </summary>
        public async Task<ExpenseModuleAvaialability> GetDynamicMenuItem(CancellationToken ct)
        {

            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/config/menu";

                var response = await RestServiceCall<ExpenseModuleAvaialability>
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
        /// applicationKey and company are interpolated straight into the query string, so both must
        /// already be in a form the endpoint accepts.
        /// </summary>
        public async Task<TermsAndConditionsCMS> GetTermsAndConditionsCMS(string applicationKey, string company, CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/termsandconditions?applicationKey={applicationKey}&company={company}";

                var response = await RestServiceCall<TermsAndConditionsCMS>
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
        /// Fetches the runway base URI from the server at run time. A caller that caches it must
        /// handle the null returned on a general failure.
        /// </summary>
        public async Task<RunwayUri> GetRunwayBaseUri(CancellationToken ct)
        {
            try
            {
                var url = $"{ApiUriConstants.WebFrameworkApiBaseUri}api/content/runwaybaseuri";

                var response = await RestServiceCall<RunwayUri>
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
    }
}
