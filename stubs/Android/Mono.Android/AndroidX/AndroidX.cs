// Stand-in for the AndroidX bindings of Mono.Android used by the head: FileProvider, ContextCompat and
// AppCompatActivity.
using System;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Shares the app's files with other apps (the camera) under content:// addresses of the app's
    /// authority.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        private const string RootName = "root";

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (string.IsNullOrEmpty(authority))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return Android.Net.Uri.Parse("content://" + authority + "/" + RootName + Android.Net.Uri.Encode(file.AbsolutePath));
        }

        /// <summary>
        /// The file behind a FileProvider address, or null for any other address.
        /// </summary>
        internal static string Resolve(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content" || uri.Authority == null || !uri.Authority.EndsWith(".fileprovider", StringComparison.Ordinal))
                return null;
            string path = uri.Path;
            string prefix = "/" + RootName;
            return path.StartsWith(prefix + "/", StringComparison.Ordinal) ? path.Substring(prefix.Length) : null;
        }
    }

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.Content.PM
{
    /// <summary>
    /// Helpers for package information.
    /// </summary>
    public static class PackageInfoCompat
    {
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
