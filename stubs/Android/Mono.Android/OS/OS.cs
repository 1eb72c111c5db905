// Stand-in for Android.OS of Mono.Android: the device's build, storage folders, process, bundles and
// cancellation signals.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.OS
{
    /// <summary>
    /// Something an Intent or Bundle can carry.
    /// </summary>
    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    /// <summary>
    /// A map of values kept across activity restarts and carried by intents.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        internal void Put(string key, object value) => _values[key] = value;
    }

    public enum BuildVersionCodes
    {
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
    }

    /// <summary>
    /// What the device says it is: a Pixel 4a running Android 13 (API 33), the head's target SDK, so the head
    /// asks Xamarin.Essentials for its permissions. Tests may set other values.
    /// </summary>
    public static class Build
    {
        public static string Manufacturer { get; set; } = "Google";

        public static string Model { get; set; } = "Pixel 4a";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;

            /// <summary>
            /// The Android version the user sees, that of SdkInt.
            /// </summary>
            public static string Release
            {
                get
                {
                    switch (SdkInt)
                    {
                        case BuildVersionCodes.N: return "7.0";
                        case BuildVersionCodes.NMr1: return "7.1";
                        case BuildVersionCodes.O: return "8.0";
                        case BuildVersionCodes.OMr1: return "8.1";
                        case BuildVersionCodes.P: return "9";
                        case BuildVersionCodes.Q: return "10";
                        case BuildVersionCodes.R: return "11";
                        case BuildVersionCodes.S:
                        case BuildVersionCodes.SV2: return "12";
                        case BuildVersionCodes.Tiramisu: return "13";
                        default: return ((int)SdkInt - 20).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The app's process. Killing it ends the main thread's looper.
    /// </summary>
    public static class Process
    {
        private static readonly int Pid = System.Diagnostics.Process.GetCurrentProcess().Id;

        public static int MyPid() => Pid;

        public static void KillProcess(int pid)
        {
            if (pid == Pid)
                Looper.MainLooper?.Quit();
        }
    }

    /// <summary>
    /// Shared storage. It lives in the folder "external" of the app's data folder (SEAFARER_DATA, or
    /// "seafarer" under the user's local application data), and is always mounted.
    /// </summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static readonly string DirectoryPictures = "Pictures";
        public static readonly string DirectoryDownloads = "Download";
        public static readonly string DirectoryDcim = "DCIM";

        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Path.Combine(DataFolder.Root, "external"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(ExternalStorageDirectory.Path, type));

        /// <summary>
        /// The state of the storage that holds the path: mounted for shared storage, unknown for any other.
        /// </summary>
        public static string GetExternalStorageState(Java.IO.File path) => path.AbsolutePath.StartsWith(ExternalStorageDirectory.AbsolutePath + "/", StringComparison.Ordinal) ? MediaMounted : "unknown";

        public static string GetStorageState(Java.IO.File path) => GetExternalStorageState(path);
    }

    /// <summary>
    /// The app's data folder, the same one PCLStorage's local storage uses.
    /// </summary>
    internal static class DataFolder
    {
        public static string Root
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("SEAFARER_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "seafarer");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// Lets the caller of a long operation cancel it.
    /// </summary>
    public class CancellationSignal : Java.Lang.Object
    {
        private Action _onCancel;

        public bool IsCanceled { get; private set; }

        public void Cancel()
        {
            if (IsCanceled)
                return;
            IsCanceled = true;
            _onCancel?.Invoke();
        }

        public void SetOnCancelListener(Action onCancel)
        {
            _onCancel = onCancel;
            if (IsCanceled)
                onCancel?.Invoke();
        }
    }
}
