// Stand-in for the Play Core in-app update binding of Mono.Android: the Play Store knows the app's newest
// version (a stand-in setting) and its update screen waits for the user like any other activity.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Com.Google.Android.Play.Core.Tasks
{
    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>
    /// The result of an asynchronous Play call; listeners run on the main thread.
    /// </summary>
    public abstract class Task : Java.Lang.Object
    {
        public abstract Task AddOnSuccessListener(IOnSuccessListener listener);
    }

    internal sealed class CompletedTask : Task
    {
        private readonly Java.Lang.Object _result;

        public CompletedTask(Java.Lang.Object result)
        {
            _result = result;
        }

        public override Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnSuccess(_result));
            return this;
        }
    }
}

namespace Com.Google.Android.Play.Core.Install.Model
{
    public sealed class AppUpdateType
    {
        public const int Flexible = 0;
        public const int Immediate = 1;
    }

    public sealed class UpdateAvailability
    {
        public const int Unknown = 0;
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
        public const int DeveloperTriggeredUpdateInProgress = 3;
    }
}

namespace Com.Google.Android.Play.Core.Common
{
    /// <summary>
    /// Starts Play's own screens for a result.
    /// </summary>
    public interface IntentSenderForResultStarter
    {
        void StartIntentSenderForResult(Intent intent, int requestCode);
    }
}

namespace Com.Google.Android.Play.Core.Appupdate
{
    using Com.Google.Android.Play.Core.Install.Model;
    using Com.Google.Android.Play.Core.Tasks;

    public interface IAppUpdateManager : IJavaObject
    {
        Task AppUpdateInfo { get; }

        bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode);
    }

    public static class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(Context context) => new PlayStoreUpdateManager();
    }

    public class AppUpdateInfo : Java.Lang.Object
    {
        private readonly int _availableVersionCode;
        private readonly int _availability;

        internal AppUpdateInfo(int availableVersionCode, int availability)
        {
            _availableVersionCode = availableVersionCode;
            _availability = availability;
        }

        public int AvailableVersionCode() => _availableVersionCode;

        public int UpdateAvailability() => _availability;

        public bool IsUpdateTypeAllowed(int appUpdateType) => _availability == Install.Model.UpdateAvailability.UpdateAvailable || _availability == Install.Model.UpdateAvailability.DeveloperTriggeredUpdateInProgress;
    }

    /// <summary>
    /// The Play Store's view of this app (stand-in settings): the version installed and the newest one
    /// the store offers (0 when the store does not list the app).
    /// </summary>
    public static class PlayStore
    {
        public static int InstalledVersionCode { get; set; } = 1;

        public static int AvailableVersionCode { get; set; }
    }

    internal sealed class PlayStoreUpdateManager : Java.Lang.Object, IAppUpdateManager
    {
        public const string UpdateAction = "com.google.android.play.core.UPDATE";

        public Task AppUpdateInfo
        {
            get
            {
                int availability = PlayStore.AvailableVersionCode == 0 ? UpdateAvailability.Unknown
                    : PlayStore.AvailableVersionCode > PlayStore.InstalledVersionCode ? UpdateAvailability.UpdateAvailable
                    : UpdateAvailability.UpdateNotAvailable;
                return new CompletedTask(new AppUpdateInfo(PlayStore.AvailableVersionCode, availability));
            }
        }

        /// <summary>
        /// Opens the store's update screen; the update is installed when the user accepts it.
        /// </summary>
        public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode)
        {
            if (!appUpdateInfo.IsUpdateTypeAllowed(appUpdateType))
                return false;
            int version = appUpdateInfo.AvailableVersionCode();
            activity.StartForResult(new Intent(UpdateAction), requestCode, result =>
            {
                if (result == Result.Ok)
                    PlayStore.InstalledVersionCode = version;
            });
            return true;
        }
    }
}
