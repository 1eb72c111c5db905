// Stand-in for Xamarin.Essentials.Platform, the Android-only part of Xamarin.Essentials that its
// netstandard build lacks: it keeps the current activity and takes the permission results.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        /// <summary>
        /// Completes Essentials' permission requests. Its netstandard build never starts one (it throws
        /// instead), so no request waits for a result.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
