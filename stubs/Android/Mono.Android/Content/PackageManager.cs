// Stand-in for Android.Content.PM.PackageManager of Mono.Android: what the device knows of the installed apps. The app
// itself is described by its AndroidManifest.xml (package, version, target SDK, permissions asked for), which the
// app's assembly carries as an embedded resource; the device's other apps are those that view an address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.OS;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 0x80,
        Permissions = 0x1000,
        MatchDefaultOnly = 0x10000,
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// The device's apps that open addresses: a browser, the phone, mail, the Play Store and a document viewer
        /// for the files other apps share.
        /// </summary>
        private static readonly (ComponentName Component, string[] Schemes)[] Viewers =
        {
            (new ComponentName("com.android.browser", "com.android.browser.BrowserActivity"), new[] { "http", "https" }),
            (new ComponentName("com.android.dialer", "com.android.dialer.DialtactsActivity"), new[] { "tel" }),
            (new ComponentName("com.android.email", "com.android.email.activity.ComposeActivityEmail"), new[] { "mailto" }),
            (new ComponentName("com.android.vending", "com.google.android.finsky.activities.MainActivity"), new[] { "market" }),
            (new ComponentName("com.android.documentsui", "com.android.documentsui.ViewActivity"), new[] { "content", "file" }),
        };

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = AppManifest.Current;
            if (packageName != manifest.Package)
                throw new NameNotFoundException(packageName);
            return new PackageInfo(manifest, flags);
        }

        /// <summary>
        /// The activities that can carry out the intent.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            if (intent.Action != Intent.ActionView || intent.Data?.Scheme == null)
                return new List<ResolveInfo>();
            return Viewers.Where(v => v.Schemes.Contains(intent.Data.Scheme.ToLowerInvariant())).Select(v => new ResolveInfo(v.Component)).ToList();
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(AppManifest manifest, PackageInfoFlags flags)
        {
            PackageName = manifest.Package;
            VersionName = manifest.VersionName;
            if (flags.HasFlag(PackageInfoFlags.Permissions))
                RequestedPermissions = manifest.Permissions;
        }

        public string PackageName { get; }

        public string VersionName { get; }

        /// <summary>
        /// The manifest's uses-permission entries; only filled when asked for with PackageInfoFlags.Permissions.
        /// </summary>
        public IList<string> RequestedPermissions { get; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(AppManifest manifest)
        {
            TargetSdkVersion = manifest.TargetSdkVersion;
        }

        public BuildVersionCodes TargetSdkVersion { get; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ComponentName component)
        {
            Component = component;
        }

        internal ComponentName Component { get; }
    }

    /// <summary>
    /// The app's AndroidManifest.xml, an embedded resource of the assembly of its launched activity.
    /// </summary>
    internal sealed class AppManifest
    {
        private const string ResourceName = "AndroidManifest.xml";
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        private AppManifest(XElement root)
        {
            Package = (string)root.Attribute("package");
            VersionName = (string)root.Attribute(AndroidNs + "versionName");
            var sdk = root.Element("uses-sdk");
            TargetSdkVersion = (BuildVersionCodes)((int?)sdk?.Attribute(AndroidNs + "targetSdkVersion") ?? (int?)sdk?.Attribute(AndroidNs + "minSdkVersion") ?? 1);
            Permissions = root.Elements("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")).ToList();
        }

        public static AppManifest Current => ((Android.App.Application)Android.App.Application.Context).Manifest;

        public string Package { get; }

        public string VersionName { get; }

        public BuildVersionCodes TargetSdkVersion { get; }

        public IList<string> Permissions { get; }

        public static AppManifest Load(Assembly assembly)
        {
            using (var stream = assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                    throw new InvalidOperationException($"The app's assembly {assembly.GetName().Name} has no embedded {ResourceName}; an Android app's manifest names its package.");
                return new AppManifest(XDocument.Load(stream).Root);
            }
        }
    }
}

namespace Android.Content
{
    /// <summary>
    /// Names an activity of an app.
    /// </summary>
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }
}
