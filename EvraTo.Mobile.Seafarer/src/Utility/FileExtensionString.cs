using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Utility
{
    /// <summary>
    /// MIME types of the file kinds the app downloads and opens (documents, payslips, receipts,
    /// photos), by file extension with or without its dot, in any case.
    /// </summary>
    public static class FileExtensionString
    {
        private static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "heic", "image/heic" },
            { "txt", "text/plain" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "mp4", "video/mp4" },
        };

        /// <summary>
        /// The MIME type of the extension (e.g. ".PDF" or "pdf" gives "application/pdf"); any other
        /// extension gives the generic "application/octet-stream".
        /// </summary>
        public static string GetMimeTypeForExtension(string extension)
        {
            var key = (extension ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();
            return MimeTypes.TryGetValue(key, out var mimeType) ? mimeType : "application/octet-stream";
        }
    }
}
