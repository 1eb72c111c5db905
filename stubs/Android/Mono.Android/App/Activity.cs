// Stand-in for Android.App.Activity of Mono.Android: a screen of the app with Android's lifecycle
// callbacks, which the system (Instrumentation) calls in Android's order.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Java.Interop;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>
    /// Where an activity is in its lifecycle (a stand-in addition the launcher reads).
    /// </summary>
    public enum ActivityLifecycle
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public Application Application => (Application)Application.Context;

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        public ActivityLifecycle Lifecycle { get; internal set; }

        public bool IsFinishing { get; private set; }

        public bool IsTaskRoot => true;

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));

        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// Asks the user for permissions; the answers come back through OnRequestPermissionsResult. The stand-in
        /// device has granted what the app's manifest asks for, so Android answers at once, without a dialog.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var grantResults = Array.ConvertAll(permissions, CheckSelfPermission);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, grantResults));
        }

        /// <summary>
        /// True only after the user has turned the permission down; nobody has on the stand-in device.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>
        /// Called before each touch or key the user makes on this activity.
        /// </summary>
        public virtual void OnUserInteraction()
        {
        }

        /// <summary>
        /// Back on the task's root activity moves the app to the background (Android 12 and later).
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (IsTaskRoot)
                MoveTaskToBack(false);
            else
                Finish();
        }

        /// <summary>
        /// Opens another activity; it answers through OnActivityResult with the request code. Meanwhile
        /// this activity is paused and stopped, as the other one covers it.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartForResult(intent, requestCode, null);

        /// <summary>
        /// Starts an activity of another app (the Play Store, the wallet) that does its work when the user
        /// answers.
        /// </summary>
        internal void StartForResult(Intent intent, int requestCode, Action<Result> answered)
        {
            Instrumentation.Requested(this, intent, requestCode, answered);
            new Handler(Looper.MainLooper).Post(() => Instrumentation.ToBackground(this));
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            new Handler(Looper.MainLooper).Post(() => Instrumentation.ToBackground(this));
            return true;
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                Instrumentation.ToBackground(this);
                Instrumentation.CallActivityOnDestroy(this);
            });
        }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>
    /// The app's process-wide context.
    /// </summary>
    public class Application : Context
    {
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();
        private readonly Assembly _appAssembly;
        private AppManifest _manifest;

        /// <summary>
        /// The app's process-wide context; the app's package is the assembly of its launched activity, which holds
        /// its AndroidManifest.xml.
        /// </summary>
        internal Application(Assembly appAssembly)
        {
            _appAssembly = appAssembly;
        }

        public static Context Context { get; internal set; }

        internal AppManifest Manifest => _manifest ?? (_manifest = AppManifest.Load(_appAssembly));

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> callback)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var c in callbacks)
                callback(c);
        }

        /// <summary>
        /// Told of every activity's lifecycle, after the activity's own callback.
        /// </summary>
        public interface IActivityLifecycleCallbacks : IJavaObject, IDisposable, IJavaPeerable
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }
}
