// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init installs the platform that the
// served netstandard Xamarin.Forms needs (platform services on the main looper, device info, system
// resources, the properties store, renderers and the alert and action sheet dialogs).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool _flagsSet;

        public static bool IsInitialized { get; private set; }

        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        /// <summary>
        /// Sets Xamarin.Forms' flags before Init. Flags are set once a process: an activity made again in
        /// the same process keeps them.
        /// </summary>
        public static void SetFlags(params string[] flags)
        {
            if (_flagsSet)
                return;
            if (IsInitialized)
                throw new InvalidOperationException($"{nameof(SetFlags)} must be called before {nameof(Init)}");
            Device.SetFlags((IReadOnlyList<string>)flags);
            _flagsSet = true;
        }

        /// <summary>
        /// Sets Xamarin.Forms up on the main thread for the activity. Called again (a new activity), it
        /// starts over for that one.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (Looper.MainLooper == null || Looper.MainLooper.Thread != System.Threading.Thread.CurrentThread)
                throw new InvalidOperationException("Forms.Init must run on the main thread.");
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(activity, Looper.MainLooper);
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new ResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new Deserializer(activity));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            AlertManager.Subscribe();
            IsInitialized = true;
        }
    }

    /// <summary>
    /// Names the Android renderer of an element type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}
