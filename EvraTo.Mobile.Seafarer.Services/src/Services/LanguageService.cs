/*
 * Fetches localization data from the web framework API: template data, a selector list and a
 * language token. Each method builds its path from a language code plus an optional variation
 * segment. It sends only the authorization header from the injected security service, with no API
 * key. A SecurityException is rethrown. A WebException returns null only when its message exactly
 * matches the not-found text and is rethrown otherwise, and any other exception returns null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// Its Token is read again on each request, so the newest token is always sent.
        /// </summary>
        private readonly ISecurityService _securityService;

        public LanguageService(ISecurityService securityService)
        {
            _securityService = securityService;
        }

        #region ILanguageService

        /// <summary>
        /// Loads template data for one language, or for one variation of it when a variation is
        /// given.
        /// </summary>
        public async Task<List<LanguageData>> GetLanguageData(CancellationToken ct, string language, string variation, bool IsLanguageSelector)
        {
            try
            {
                bool cached = false;
                string uri = ApiUriConstants.WebFrameworkApiBaseUri + $"/api/language/template/list/data/VCrewConnect/" + language;
                // Without a variation the path ends at the language code, so "en" ends it with
                // /en. A non-null variation such as "GB" adds one more segment, giving /en/GB.
                if (variation != null)
                {
                    uri = ApiUriConstants.WebFrameworkApiBaseUri + $"/api/language/template/list/data/VCrewConnect/" + language + "/" + variation;
                }
                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                // Null is passed for the key headers because these endpoints are called with
                // authorization only.
                return await RestServiceCall<LanguageData>.GetList(uri, ct, null, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
                // Only this exact message is treated as a missing resource and yields null. Any
                // other web error propagates unchanged.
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
        /// Same request shape and error handling as GetLanguageData, but on the selector path.
        /// </summary>
        public async Task<List<LanguageData>> GetLanguageList(CancellationToken ct, string language, string variation, bool IsLanguageSelector)
        {
            try
            {
                bool cached = false;
                string uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/language/template/list/selector/VCrewConnect/" + language;
                if (variation != null)
                {
                    uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/language/template/list/selector/VCrewConnect/" + language + "/" + variation;
                }
                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                return await RestServiceCall<LanguageData>.GetList(uri, ct, null, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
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
        /// Returns a single Token object for the language, built with the same optional variation
        /// segment as the list methods.
        /// </summary>
        public async Task<Token> GetLanguageToken(CancellationToken ct, string language, string variation)
        {
            try
            {
                string uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/language/token/VCrewConnect/" + language;
                if (variation != null)
                {
                    uri = ApiUriConstants.WebFrameworkApiBaseUri + $"api/language/token/VCrewConnect/" + language + "/" + variation;
                }
                var headerParamerter = new Dictionary<string, string>
                {
                    { ApiUriConstants.AuthorizationHeader, _securityService.Token },
                };
                // The null is cast to Dictionary<string, string> so that the call resolves to the
                // overload whose key-header parameter has that type.
                return await RestServiceCall<Token>.GetObject(uri, ct, (Dictionary<string, string>)null, headerParamerter);
            }
            catch (SecurityException secEx)
            {
                throw secEx;
            }
            catch (WebException webEx)
            {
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
        #endregion
    }
}
