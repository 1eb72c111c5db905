/*
 * Receives Play Core's update info and starts an immediate update flow on the stored activity when
 * the app's IsInAppUpdateNeeded flag is set. The manager, activity, request code and intent are
 * handed in by AppUpdate.CheckForUpdate. The request code links the flow's result back to
 * AppUpdate.OnActivityResult.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Com.Google.Android.Play.Core.Appupdate;
using Com.Google.Android.Play.Core.Common;
using Com.Google.Android.Play.Core.Install.Model;
using Com.Google.Android.Play.Core.Tasks;
using System;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// App update success listener.
    /// </summary>
    public class AppUpdateSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        const string AppUpdateTAG = "Seafarer App Update AppUpdateSuccessListener : ";

        private readonly IAppUpdateManager _appUpdateManager;
        private readonly Activity _mainActivity;
        private readonly int _update_request;
        private Intent _intent;



        public AppUpdateSuccessListener(IAppUpdateManager appUpdateManager, Activity mainActivity, int update_request, Intent intent)

        {
            _appUpdateManager = appUpdateManager;
            _mainActivity = mainActivity;
            _update_request = update_request;
            _intent = intent;
        }

        public void OnSuccess(Java.Lang.Object p0)
        {
            // A result of any other type is ignored.
            if (!(p0 is AppUpdateInfo appUpdateInfo))
                return;

            Log.Debug(AppUpdateTAG + " AVAILABLE VERSION CODE", $"{appUpdateInfo.AvailableVersionCode()}");
            var updateAvailability = appUpdateInfo.UpdateAvailability();
            Log.Debug(AppUpdateTAG + " AVAILABLE Update CODE", $"{updateAvailability}");
            // With the flag off, no flow starts, though the version and availability have already
            // been logged.
            if (!AppProperties.GetProperty<bool>(Key.IsInAppUpdateNeeded))

                return;

            // An update already in progress is resumed the same way a new one is started.
            if (updateAvailability.Equals(UpdateAvailability.UpdateAvailable) || updateAvailability.Equals(UpdateAvailability.DeveloperTriggeredUpdateInProgress))
            {
                // If Play does not allow an immediate update, no flow starts and nothing is
                // reported.
                if (appUpdateInfo.IsUpdateTypeAllowed(AppUpdateType.Immediate))
                {
                    _appUpdateManager.StartUpdateFlowForResult(appUpdateInfo, AppUpdateType.Immediate, _mainActivity, _update_request);
                }
            }

            if (updateAvailability.Equals(UpdateAvailability.UpdateNotAvailable) || updateAvailability.Equals(UpdateAvailability.Unknown))
            {
                Log.Debug(AppUpdateTAG + " UPDATE NOT AVAILABLE", $"{appUpdateInfo.AvailableVersionCode()}");
            }

        }
    }
}
