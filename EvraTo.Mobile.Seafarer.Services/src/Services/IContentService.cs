/*
 * Declares asynchronous calls that fetch CMS-driven content: menu lookups, paged content for a
 * menu, single items, detail text, document and help guidance, module availability, terms and
 * conditions, and a base URI. Every call takes a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface IContentService
    {
        Task<List<LookupDto>> GetMenuCMS(CancellationToken ct);
        Task<PagedList<CrwContentManagementData>> GetCmsContent(int menuId, int pageNo,int pageSize, CancellationToken ct);
        Task<CrwContentManagementData> GetCmsContentItemById(string id, CancellationToken ct);
        /// <summary>
        /// The caller supplies both the token and the CDN hash, and the result is returned as a
        /// plain string.
        /// </summary>
        Task<string> GetCmsDetails(string id, string token, string cdnHash, CancellationToken ct);
        Task<CmsGuidance> GetDocumentCMSGuidance(string documentId, CancellationToken ct);
        Task<CmsGuidance> GetHelpCMSGuidance(string pageName, CancellationToken ct);
        Task<ExpenseModuleAvaialability> GetDynamicMenuItem(CancellationToken ct);
        Task<TermsAndConditionsCMS> GetTermsAndConditionsCMS(string applicationKey, string company, CancellationToken ct);
        Task<RunwayUri> GetRunwayBaseUri(CancellationToken ct);
    }
}
