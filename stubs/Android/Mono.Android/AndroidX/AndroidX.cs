// Stand-in for the AndroidX bindings used by the head and Xamarin.Essentials: FileProvider, ContextCompat,
// PermissionChecker, ActivityCompat and AppCompatActivity. They live here, beside the content resolver that reads
// FileProvider addresses; the Xamarin.AndroidX.Core stand-in forwards its types to them.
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
            if (uri.Scheme != "content" || uri.Authority == null || !uri.Authority.EndsWith(".fileprovider", StringComparison.OrdinalIgnoreCase))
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

    public static class PermissionChecker
    {
        /// <summary>
        /// 0 when the permission is granted, -1 when it is denied.
        /// </summary>
        public static int CheckSelfPermission(Context context, string permission) => (int)context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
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
