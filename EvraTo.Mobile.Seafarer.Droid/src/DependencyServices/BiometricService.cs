/*
 * Offers fingerprint authentication to shared code as an awaitable call. AuthenticateAsync builds
 * a dialog on the static Instance activity, passes itself as the callback and awaits a task. The
 * callback methods complete that task through SetResultSafe; the first callback to complete it
 * wins and later ones are dropped. IsAvailable chains SDK, hardware, enrolled fingerprint and
 * permission checks, and GetAuthenticationTypeAsync turns that into None or TouchId. Init must set
 * Instance before any call.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.OS;
using EvraTo.Mobile.Seafarer.Interface;
using System.Threading;
using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using EvraTo.Mobile.Seafarer.Droid.Utility.Biometic;
using EvraTo.Mobile.Seafarer.Utility;
using Xamarin.Forms;
using AuthenticationType = EvraTo.Mobile.Seafarer.Models.Enums.AuthenticationType;
using Android.Content;
using static EvraTo.Mobile.Seafarer.Services.Helpers.AppProperties;


[assembly: Dependency(typeof(BiometricService))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Turns the fingerprint dialog's callbacks into a task. Each AuthenticateAsync call starts
    /// a new TaskCompletionSource, so every call waits for its own result.
    /// </summary>
    public class BiometricService : IBiometric, IBiometricCallback
    {
        public static Activity Instance { get; set; }
        /// <summary>
        /// Callbacks always complete whichever source is current when they fire.
        /// </summary>
        private TaskCompletionSource<BiometricResult> _taskCompletionSource;

        public BiometricService()
        {
            // Created here as well, so callbacks arriving before any AuthenticateAsync still find
            // a source to complete.
            _taskCompletionSource = new TaskCompletionSource<BiometricResult>();
        }

        /// <summary>
        /// Init the specified activity and savedInstanceState.
        /// </summary>
        public static void Init(Activity activity, Bundle savedInstanceState)
        {
            Instance = activity;
        }
        private void SetResultSafe(BiometricResult result)
        {
            // These checks turn a second callback, e.g. help followed by an error, into a no-op
            // instead of the InvalidOperationException SetResult throws on a completed task.
            if (!_taskCompletionSource.Task.IsCanceled &&
                !_taskCompletionSource.Task.IsCompleted &&
                !_taskCompletionSource.Task.IsFaulted)
            {
                _taskCompletionSource.SetResult(result);
            }
        }

        public async Task<BiometricResult> AuthenticateAsync(BiometricRequestConfiguration requestConfiguration, CancellationToken cancellationToken = default)
        {
            _taskCompletionSource = new TaskCompletionSource<BiometricResult>();
            try
            {
                // The subtitle is always empty; the title, description and negative button text
                // come from the request.
                var dialog = new BiometricManager.BiometricBuilder(Instance)
                    .SetTitle(requestConfiguration.Title)
                    .SetSubtitle("")
                    .SetDescription(requestConfiguration.Reason)
                    .SetNegativeButtonText(requestConfiguration.CancelTitle)
                    .Build();

                // Cancelling the token cancels the dialog; the registration is disposed once the
                // await ends, so a later cancel has no effect.
                using (cancellationToken.Register(() => dialog.CancelAuthentication()))
                {
                    dialog.Authenticate(this);

                    return await _taskCompletionSource.Task;
                }
            }
            catch (Exception ex)
            {
                // Failures while building or starting the dialog come back as an unauthenticated
                // result carrying the exception message.
                return new BiometricResult
                {
                    Authenticated = false,
                    ErrorMessage = ex.Message
                };
            }
        }


        public async Task<AuthenticationType> GetAuthenticationTypeAsync()
        {
            // TouchId is the only type reported when the checks pass.
            if (!IsAvailable())
                return AuthenticationType.None;
            return AuthenticationType.TouchId;
        }

        public bool IsAvailable()
        {

            // The checks run in order and stop at the first false, e.g. on an unsupported SDK the
            // hardware is never queried.
            return (BiometricUtils.IsSdkVersionSupported()
                    && BiometricUtils.IsHardwareSupported(Instance)
                    && BiometricUtils.IsFingerprintAvailable(Instance)
                    && BiometricUtils.IsPermissionGranted(Instance));
        }

        /// <summary>
        /// Leaves the task open, so completion has to come from another callback.
        /// </summary>
        public void OnAuthenticationCancelled()
        {
        }

        public void OnAuthenticationError(int errorCode, string errString)
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = errString
            });
        }

        /// <summary>
        /// A single unmatched fingerprint leaves the task open, so further attempts in the same
        /// dialog can still succeed.
        /// </summary>
        public void OnAuthenticationFailed()
        {
        }

        public void OnAuthenticationHelp(int helpCode, string helpString)
        {
            // A help message also ends the wait, as unauthenticated with the help text.
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = helpString
            });
        }

        public void OnAuthenticationSuccessful()
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = true
            });
        }

        public void OnBiometricAuthenticationInternalError(string error)
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = error
            });
        }

        /// <summary>
        /// This and the following callbacks complete the task with fixed English error texts.
        /// </summary>
        public void OnBiometricAuthenticationNotAvailable()
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = "Not Available"
            });
        }

        public void OnBiometricAuthenticationNotSupported()
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = "Not Supported"
            });
        }

        public void OnBiometricAuthenticationPermissionNotGranted()
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = "Permission Not Granted"
            });
        }

        public void OnSdkVersionNotSupported()
        {
            SetResultSafe(new BiometricResult
            {
                Authenticated = false,
                ErrorMessage = "Version Not Supported"
            });
        }
    }
}
