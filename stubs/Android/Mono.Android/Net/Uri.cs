// Stand-in for Android.Net.Uri of Mono.Android: file:// and content:// addresses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
            int colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
            string rest = colon > 0 ? text.Substring(colon + 1) : text;
            // The query and fragment are cut off here, and this stub has no members to read them,
            // unlike Android's Uri.
            int end = rest.IndexOfAny(new[] { '?', '#' });
            if (end >= 0)
                rest = rest.Substring(0, end);
            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                int slash = rest.IndexOf('/', 2);
                Authority = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                rest = slash < 0 ? string.Empty : rest.Substring(slash);
            }
            EncodedPath = rest;
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string EncodedPath { get; }

        public string Path => System.Uri.UnescapeDataString(EncodedPath);

        public IList<string> PathSegments => EncodedPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + Encode(file.AbsolutePath));

        internal static string Encode(string path) => string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString));

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }
}

namespace Android.Content
{
    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }
}
