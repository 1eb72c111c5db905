// Stand-in for Android.App.Instrumentation of Mono.Android: the system's side of an activity. It creates
// activities and calls their lifecycle in Android's order, and keeps what the app asked of other
// activities (a picker waiting for the user, a browser or dialer opened) for the launcher.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// An activity the app started for a result, waiting for the user.
    /// </summary>
    public sealed class ActivityRequest
    {
        internal ActivityRequest(Activity activity, Intent intent, int requestCode, Action<Result> answered)
        {
            Activity = activity;
            Intent = intent;
            RequestCode = requestCode;
            Answered = answered;
        }

        public Activity Activity { get; }

        public Intent Intent { get; }

        public int RequestCode { get; }

        internal Action<Result> Answered { get; }
    }

    public class Instrumentation
    {
        private static readonly List<Intent> StartedList = new List<Intent>();

        /// <summary>
        /// The activity the app started for a result and that has not answered yet.
        /// </summary>
        public static ActivityRequest PendingRequest { get; private set; }

        /// <summary>
        /// Every intent the app started without waiting for a result, oldest first.
        /// </summary>
        public static IReadOnlyList<Intent> StartedIntents
        {
            get
            {
                lock (StartedList)
                    return StartedList.ToArray();
            }
        }

        public static Activity NewActivity(Type activityType, Intent intent)
        {
            if (Application.Context == null)
                Application.Context = new Application(activityType.Assembly);
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent ?? new Intent(Intent.ActionMain);
            return activity;
        }

        public static void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.PerformCreate(icicle);
            activity.Lifecycle = ActivityLifecycle.Created;
        }

        public static void CallActivityOnStart(Activity activity)
        {
            activity.PerformStart();
            activity.Lifecycle = ActivityLifecycle.Started;
        }

        public static void CallActivityOnRestart(Activity activity) => activity.PerformRestart();

        public static void CallActivityOnResume(Activity activity)
        {
            activity.PerformResume();
            activity.Lifecycle = ActivityLifecycle.Resumed;
        }

        public static void CallActivityOnPause(Activity activity)
        {
            activity.PerformPause();
            activity.Lifecycle = ActivityLifecycle.Paused;
        }

        public static void CallActivityOnStop(Activity activity)
        {
            activity.PerformStop();
            activity.Lifecycle = ActivityLifecycle.Stopped;
        }

        public static void CallActivityOnDestroy(Activity activity)
        {
            activity.PerformDestroy();
            activity.Lifecycle = ActivityLifecycle.Destroyed;
        }

        public static void CallActivityOnNewIntent(Activity activity, Intent intent)
        {
            activity.Intent = intent;
            activity.PerformNewIntent(intent);
        }

        /// <summary>
        /// Brings a stopped activity back to the front: restart, start, resume.
        /// </summary>
        public static void ToForeground(Activity activity)
        {
            if (activity.Lifecycle != ActivityLifecycle.Stopped)
                return;
            CallActivityOnRestart(activity);
            CallActivityOnStart(activity);
            CallActivityOnResume(activity);
        }

        /// <summary>
        /// The activity started for a result finished: the requesting activity comes back and gets the
        /// result just before it resumes.
        /// </summary>
        public static void DeliverResult(Result resultCode, Intent data)
        {
            var request = PendingRequest ?? throw new InvalidOperationException("No activity is waiting for a result.");
            PendingRequest = null;
            request.Answered?.Invoke(resultCode);
            var activity = request.Activity;
            if (activity.Lifecycle == ActivityLifecycle.Stopped)
            {
                CallActivityOnRestart(activity);
                CallActivityOnStart(activity);
            }
            activity.PerformActivityResult(request.RequestCode, resultCode, data);
            if (activity.Lifecycle != ActivityLifecycle.Resumed)
                CallActivityOnResume(activity);
        }

        internal static void ProcessEnded() => PendingRequest = null;

        internal static void Requested(Activity activity, Intent intent, int requestCode, Action<Result> answered = null) => PendingRequest = new ActivityRequest(activity, intent, requestCode, answered);

        internal static void Started(Intent intent)
        {
            lock (StartedList)
                StartedList.Add(intent);
        }

        internal static void ToBackground(Activity activity)
        {
            if (activity.Lifecycle == ActivityLifecycle.Resumed)
                CallActivityOnPause(activity);
            if (activity.Lifecycle == ActivityLifecycle.Paused || activity.Lifecycle == ActivityLifecycle.Started)
                CallActivityOnStop(activity);
        }
    }
}
