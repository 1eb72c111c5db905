// Stand-in for Android.Content.Context of Mono.Android: the app's access to system services, its files,
// content and other activities.
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string WindowService = "window";
        public const string FingerprintService = "fingerprint";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        /// <summary>
        /// The app's private files: its data folder, where PCLStorage keeps its local storage too.
        /// </summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(Android.OS.DataFolder.Root);

        public virtual Java.Lang.Object GetSystemService(string name) => Android.App.SystemServices.Get(name);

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
