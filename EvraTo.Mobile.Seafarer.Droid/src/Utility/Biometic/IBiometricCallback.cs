/*
 * Receives BiometricManager's outcomes: four methods report a failed pre-check,
 * OnBiometricAuthenticationInternalError reports an exception while starting, and four relay
 * FingerprintCallback's answers.
 */
namespace EvraTo.Mobile.Seafarer.Droid.Utility.Biometic
{
    /// <summary>
    /// What a fingerprint authentication started by BiometricManager reports back.
    /// </summary>
    public interface IBiometricCallback
    {
        void OnSdkVersionNotSupported();

        void OnBiometricAuthenticationNotSupported();

        void OnBiometricAuthenticationNotAvailable();

        void OnBiometricAuthenticationPermissionNotGranted();

        void OnBiometricAuthenticationInternalError(string error);

        void OnAuthenticationFailed();

        void OnAuthenticationCancelled();

        void OnAuthenticationSuccessful();

        void OnAuthenticationHelp(int helpCode, string helpString);

        /// <summary>
        /// errorCode is the sensor's FingerprintState cast to int; a cancellation through
        /// CancelAuthentication also arrives here.
        /// </summary>
        void OnAuthenticationError(int errorCode, string errString);
    }
}
