/*
 * Declares the asynchronous contract for crew documents: document types and details, uploads,
 * metadata updates, archiving, deletion and allowed file extensions. Uploads come in several
 * forms: a raw Stream with a file name and string parameters, a typed request model, or a
 * MultipartFormDataContent that the caller builds.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface IDocumentService
    {
        /// <summary>
        /// The token has a default, so callers may leave it out.
        /// </summary>
        Task<List<DocumentTypeResponses>> GetDocumentTypes(CancellationToken ct = default);
        Task<DocumentDetailsResponse> GetDocumentDetails(CancellationToken ct, string DocType);
        /// <summary>
        /// This overload takes a Stream, a file name and a string dictionary; the one below takes
        /// an UploadDocumentRequest, and both return UploadCrewDocumentResponse.
        /// </summary>
        Task<UploadCrewDocumentResponse> UploadCrewDocument(Stream file, string fileName, Dictionary<string, string> Params, CancellationToken ct);
        Task<Stream> GetCloudDocDirect(Dictionary<string, string> Params, CancellationToken ct);
        Task<UploadCrewDocumentResponse> UploadCrewDocument(UploadDocumentRequest request, CancellationToken ct);
        Task<bool> ArchiveCrewDoc(CrewDocArchiveRequest request, CancellationToken ct);
        /// <summary>
        /// Returns CloudDocumentUploadResponse rather than the UploadCrewDocumentResponse used by
        /// the other uploads.
        /// </summary>
        Task<CloudDocumentUploadResponse> UploadCrewDocumentAttachment(MultipartFormDataContent request, CancellationToken ct);
        Task<bool> UpdateCrewDocumentMetadata(UpdateDocumentMetadataRequest request, CancellationToken ct);
        Task<List<CloudEntityExtensionDetail>> GetAllowedExtension(string etxId, string tableName, CancellationToken ct);
        /// <summary>
        /// Reports through UpdateResponse&lt;bool&gt;, whereas ArchiveCrewDoc returns a plain bool.
        /// </summary>
        Task<UpdateResponse<bool>> DeleteCrewDocument(string id, CancellationToken ct);
        Task<UploadCrewDocumentResponse> UploadCrewAttachment(UploadAttachmentRequest request, CancellationToken ct);
        Task<UploadCrewDocumentResponse> UploadCrewDocumentWithoutScan(UploadDocumentRequest request, CancellationToken ct);
        Task<UploadCrewDocumentResponse> UploadCovidVaccineDocument(UploadCovidDocumentRequest request, CancellationToken ct);
    }
}
