/*
 * Starts a Google Play in-app update check and reports the outcome of an update flow to the user.
 * Init must store the current activity first, because the update manager, the listener and every
 * toast use that static Instance. CheckForUpdate only registers AppUpdateSuccessListener, which
 * may start an immediate update flow. The activity must forward its results to the static
 * OnActivityResult, which recognises them by the shared request code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Com.Google.Android.Play.Core.Appupdate;
using Com.Google.Android.Play.Core.Common;
using System;
using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using Xamarin.Forms;
using EvraTo.Mobile.Seafarer.Interface;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Essentials;
using EvraTo.Mobile.Seafarer.Services;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Android.Runtime;

[assembly: Dependency(typeof(AppUpdate))]

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// App update.
    /// </summary>
    public class AppUpdate : IAppUpdate
    {
        /// <summary>
        /// Update request code.
        /// </summary>
        private const int _Request_Update = 4711;
        private const int APP_UPDATE_TYPE_SUPPORTED = 1;

        const string AppUpdateTAG = "Seafarer App Update : ";

        public static Activity Instance { get; set; }

        /// <summary>
        /// Init the specified activity and savedInstanceState.
        /// </summary>
        public static void Init(Activity activity, Bundle savedInstanceState)
        {
            Instance = activity;
        }

        public async Task<bool> CheckForUpdate()
        {
            try
            {
                IAppUpdateManager appUpdateManager = AppUpdateManagerFactory.Create(Instance);
                // The update info arrives asynchronously; the listener does the availability
                // checks and may start the flow.
                appUpdateManager.AppUpdateInfo.AddOnSuccessListener(new AppUpdateSuccessListener(appUpdateManager, Instance, _Request_Update, Instance.Intent));

                // True only means the check was registered, not that an update exists or was
                // installed.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// On Activity Result
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        public static void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var statusCode = (int)resultCode;
            // Results with any other request code are ignored.
            if (_Request_Update.Equals(requestCode))
            {
                Log.Debug(AppUpdateTAG + " result Code", $"{resultCode}");

                // Success and cancel both clear IsInAppUpdateNeeded, so the listener will not
                // start the flow again until that property is true again.
                if (statusCode.Equals(((int)Result.Ok)))
                {
                    AppProperties.SetAppProperty(Key.IsInAppUpdateNeeded, false);
                    Toast.MakeText(Instance, "App updated", ToastLength.Short).Show();
                }
                else if (statusCode.Equals(((int)Result.Canceled)))
                {
                    AppProperties.SetAppProperty(Key.IsInAppUpdateNeeded, false);
                    Toast.MakeText(Instance, "In app update cancelled", ToastLength.Short).Show();
                }
                else if (statusCode.Equals(((int)Result.FirstUser)))
                {
                    // This result leaves IsInAppUpdateNeeded unchanged, so the next check can
                    // offer the update again; any other result code shows nothing.
                    Toast.MakeText(Instance, "In app update failed", ToastLength.Short).Show();
                }
            }
        }
    }
}
