// Stand-in for Android.Content.Context of Mono.Android: the app's access to system services, its package, files,
// content and other activities.
using System.IO;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string FingerprintService = "fingerprint";
        public const string ClipboardService = "clipboard";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual string PackageName => AppManifest.Current.Package;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo(AppManifest.Current);

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;

        /// <summary>
        /// The app's private cache, beside its files.
        /// </summary>
        public virtual Java.IO.File CacheDir => Folder(Path.Combine(Android.OS.DataFolder.Root, "cache"));

        /// <summary>
        /// The app's cache on shared storage (Android/data/&lt;package&gt;/cache).
        /// </summary>
        public virtual Java.IO.File ExternalCacheDir => Folder(Path.Combine(AppExternalRoot, "cache"));

        /// <summary>
        /// The app's private files: its data folder, where PCLStorage keeps its local storage too.
        /// </summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(Android.OS.DataFolder.Root);

        public virtual Java.Lang.Object GetSystemService(string name) => Android.App.SystemServices.Get(name);

        /// <summary>
        /// The app's files on shared storage (Android/data/&lt;package&gt;/files), or its folder of the given type.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(Path.Combine(AppExternalRoot, "files", type ?? string.Empty));

        /// <summary>
        /// The app's manifest asks for the permissions it uses and the stand-in device grants them.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        /// <summary>
        /// A media scan request adds the file to the media store.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            if (intent.Action == Intent.ActionMediaScannerScanFile && intent.Data?.Scheme == "file")
                Android.Provider.MediaStore.Insert(intent.Data.Path);
        }

        /// <summary>
        /// Starts another app's activity (a browser, dialer, mail app, ...); the launcher shows what was
        /// started.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Android.App.Instrumentation.Started(intent);

        private string AppExternalRoot => Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "data", PackageName);

        private static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Android.Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}
