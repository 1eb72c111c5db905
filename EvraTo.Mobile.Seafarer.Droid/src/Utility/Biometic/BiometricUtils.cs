using Android;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Fingerprints;
using Android.OS;
using AndroidX.Core.Content;

namespace EvraTo.Mobile.Seafarer.Droid.Utility.Biometic
{
    /// <summary>
    /// The checks that must pass before the fingerprint sensor can be asked.
    /// </summary>
    public static class BiometricUtils
    {
        /// <summary>
        /// The fingerprint API exists from Android 6.0 (API 23).
        /// </summary>
        public static bool IsSdkVersionSupported()
        {
            return (int)Build.VERSION.SdkInt >= 23;
        }

        public static bool IsHardwareSupported(Context context)
        {
            return GetFingerprintManager(context)?.IsHardwareDetected == true;
        }

        /// <summary>
        /// At least one fingerprint is enrolled on the device.
        /// </summary>
        public static bool IsFingerprintAvailable(Context context)
        {
            return GetFingerprintManager(context)?.HasEnrolledFingerprints == true;
        }

        public static bool IsPermissionGranted(Context context)
        {
            return ContextCompat.CheckSelfPermission(context, Manifest.Permission.UseFingerprint) == Permission.Granted;
        }

        internal static FingerprintManager GetFingerprintManager(Context context)
        {
            return context?.GetSystemService(Context.FingerprintService) as FingerprintManager;
        }
    }
}
