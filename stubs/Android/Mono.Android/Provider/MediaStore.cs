// Stand-in for Android.Provider.MediaStore and DocumentsContract of Mono.Android: the device's media store
// (a table of shared files, kept in memory) and the document ids the system picker hands out for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Provider
{
    /// <summary>
    /// Keeps shared files as in-memory rows with sequential ids and a mime type taken from each
    /// file's extension. A media URI lists no rows for the internal volume, and image rows or all
    /// rows for the external one. A document id finds its row by the number after its colon,
    /// whatever comes before it.
    /// </summary>
    public sealed class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        internal const string Authority = "media";
        internal static readonly string[] Columns = { "_id", "_data", "_display_name", "_size", "mime_type" };

        private static readonly List<Row> Table = new List<Row>();

        public sealed class Images
        {
            public sealed class Media
            {
                public static Android.Net.Uri InternalContentUri => Android.Net.Uri.Parse("content://media/internal/images/media");

                public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public sealed class Files
        {
            public static Android.Net.Uri GetContentUri(string volumeName) => Android.Net.Uri.Parse("content://media/" + volumeName + "/file");
        }

        internal static long Insert(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("_data is required");
            lock (Table)
            {
                var row = new Row(Table.Count + 1, path, Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(path).TrimStart('.').ToLowerInvariant()) ?? "application/octet-stream");
                Table.Add(row);
                return row.Id;
            }
        }

        /// <summary>
        /// The rows of the table a media URI names: none on the internal volume, images or every file on
        /// the external one.
        /// </summary>
        internal static IEnumerable<Row> Rows(Android.Net.Uri uri)
        {
            var segments = uri.PathSegments;
            if (segments.Count < 2 || segments[0] != "external")
                return Enumerable.Empty<Row>();
            lock (Table)
                return segments[1] == "images" ? Table.Where(r => r.MimeType.StartsWith("image/", StringComparison.Ordinal)).ToList() : Table.ToList();
        }

        /// <summary>
        /// Finds the row of a media document id such as "image:42".
        /// </summary>
        internal static Row Find(string documentId)
        {
            int colon = documentId.IndexOf(':');
            if (colon < 0 || !long.TryParse(documentId.Substring(colon + 1), out long id))
                return null;
            lock (Table)
                return Table.FirstOrDefault(r => r.Id == id);
        }

        internal sealed class Row
        {
            public Row(long id, string path, string mimeType)
            {
                Id = id;
                Path = path;
                MimeType = mimeType;
            }

            public long Id { get; }

            public string Path { get; }

            public string MimeType { get; }
        }
    }

    public static class DocumentsContract
    {
        internal const string MediaDocumentsAuthority = "com.android.providers.media.documents";

        public static Android.Net.Uri BuildDocumentUri(string authority, string documentId) => Android.Net.Uri.Parse("content://" + authority + "/document/" + Uri.EscapeDataString(documentId));

        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            if (documentUri.Scheme != "content" || segments.Count < 2 || segments[0] != "document")
                throw new ArgumentException("Invalid URI: " + documentUri);
            return segments[1];
        }
    }
}
