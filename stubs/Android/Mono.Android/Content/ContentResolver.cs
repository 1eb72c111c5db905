// Stand-in for Android.Content.ContentResolver of Mono.Android: reads and writes content:// and file://
// addresses through the providers the head uses (the media store, the media documents provider and the
// app's FileProvider).
using System;
using System.IO;
using System.Linq;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>
        /// This stub ignores sortOrder, so rows come back in stored order, whereas Android hands
        /// the sort order to the provider.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.Scheme != "content")
                return null;
            if (uri.Authority == MediaStore.Authority)
            {
                var segments = uri.PathSegments;
                var rows = MediaStore.Rows(uri);
                if (long.TryParse(segments.LastOrDefault(), out long id))
                    rows = rows.Where(r => r.Id == id);
                if (selection != null)
                {
                    // This stub accepts no selection but _id=? and throws for any other, whereas
                    // Android passes any SQL selection on to the provider.
                    if (selection.Replace(" ", "") != "_id=?")
                        throw new NotSupportedException("Only the selection _id=? is supported: " + selection);
                    rows = rows.Where(r => r.Id.ToString() == selectionArgs[0]);
                }
                return Cursor(projection, MediaStore.Columns, rows.Select(r => new object[] { r.Id, r.Path, System.IO.Path.GetFileName(r.Path), SizeOf(r.Path), r.MimeType }));
            }
            if (uri.Authority == DocumentsContract.MediaDocumentsAuthority)
            {
                var row = MediaStore.Find(DocumentsContract.GetDocumentId(uri));
                var rows = row == null ? new object[0][] : new[] { new object[] { DocumentsContract.GetDocumentId(uri), System.IO.Path.GetFileName(row.Path), row.MimeType, SizeOf(row.Path) } };
                return Cursor(projection, new[] { "document_id", "_display_name", "mime_type", "_size" }, rows);
            }
            string path = AndroidX.Core.Content.FileProvider.Resolve(uri);
            if (path != null)
                return Cursor(projection, new[] { "_display_name", "_size" }, new[] { new object[] { System.IO.Path.GetFileName(path), SizeOf(path) } });
            return null;
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(PathOf(uri));

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(PathOf(uri));

        /// <summary>
        /// Adds a row to a media store table; the values must hold the file's "_data" path.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            if (url.Authority != MediaStore.Authority)
                throw new ArgumentException("Unknown URL " + url);
            long id = MediaStore.Insert(values.GetAsString("_data"));
            return ContentUris.WithAppendedId(url, id);
        }

        private static string PathOf(Android.Net.Uri uri)
        {
            string path = null;
            if (uri.Scheme == "file")
                path = uri.Path;
            else if (uri.Authority == MediaStore.Authority && long.TryParse(uri.LastPathSegment, out long id))
                path = MediaStore.Rows(uri).FirstOrDefault(r => r.Id == id)?.Path;
            else if (uri.Authority == DocumentsContract.MediaDocumentsAuthority)
                path = MediaStore.Find(DocumentsContract.GetDocumentId(uri))?.Path;
            else
                path = AndroidX.Core.Content.FileProvider.Resolve(uri);
            return path ?? throw new FileNotFoundException("No content provider: " + uri);
        }

        private static long SizeOf(string path) => File.Exists(path) ? new FileInfo(path).Length : 0L;

        private static ICursor Cursor(string[] projection, string[] columns, System.Collections.Generic.IEnumerable<object[]> rows)
        {
            var selected = projection ?? columns;
            var indexes = selected.Select(c =>
            {
                int index = Array.IndexOf(columns, c);
                if (index < 0)
                    throw new ArgumentException("Invalid column " + c);
                return index;
            }).ToArray();
            var cursor = new MatrixCursor(selected);
            foreach (var row in rows)
                cursor.AddRow(indexes.Select(i => row[i]).ToArray());
            return cursor;
        }
    }
}
