/*
 * Holds the user-facing text, date format strings, one regex pattern and a few settings shared
 * across the seafarer app, grouped into regions for popup dialogs, common page messages, field
 * forms and regex patterns, with a set of static fields at the end.
 */
namespace EvraTo.Mobile.Seafarer.Data
{
    /// <summary>
    /// CommonResourceConstants is the class which hold common constant string used across the project.
    /// </summary>
    public static class CommonResourceConstants
    {
        #region Popup management

        /// <summary>
        /// Captions for popup dialog titles, body text and buttons.
        /// </summary>
        public const string PopupDialogSecurityWarn = "Security Error";
        public const string PopupDialogGeneralError = "Unexpected Error";
        public const string PopupDialogGeneralInfo = "Information";
        public const string PopupDialogServicePostFailed = "You changes could not be stored at this time";
        public const string PopupDialogOkButton = "OK";
        public const string PopupDialogYesButton = "Yes";
        public const string PopupDialogNoButton = "No";

        #endregion Popup management

        #region Common Page resource

        public const string CommonSearching = "Searching...";
        public const string CommonFeatureUnavailable = "This feature is in development";
        public const string CommonNoInternetConenction = "No internet connection detected. Please ensure mobile data or WiFi is enabled on your device";
        public const string CommonAddressUnavailable = "Address could not be found";
        public const string EndSessionConfirm = "Do you want to end your session ?";
        public const string EndSessionDialogTitle = "Log Out";
        public const string CommonFeatureNoNavContext = "You have not selected a vessel. Please select a vessel from your favourites or go to vessel search";
        public const string CommonAppRestarted = "Please login again to allow changes made to take effect";
        /// <summary>
        /// Custom .NET date format with the full month name, a two-digit day, a comma and a
        /// four-digit year. ApplicationDateFormat below puts the day first and uses the abbreviated
        /// month name.
        /// </summary>
        public const string CommonDateFormat = "MMMM dd, yyyy";
        public const string Email = "email";

        #endregion Common Page resource

        #region FieldForms

        public const string Name = "name";
        public const string NotSpecified = "Not specified";
        public const string BiometricAuthenticationFingerprint = "Confirm fingerprint to continue";
        public const string BiometricAuthenticationFace = "Confirm face to continue";
        public const string BiometricAuthenticationFailedMessageTitle = "Biometric Authentication Failed";
        public const string Cancel = "Cancel";
        public const string EnableBiometricAuthentication = "Do you want to enable biometric login?";
        public const string ReditectLoginMessage = "Redirecting to login";
        public const string ReLoginMessage = "In order to enable biometric authentication you need to login again, Do you want continue?";

        #endregion FieldForms

        #region RegexPattern
        /// <summary>
        /// Matches an 8 or 11 character code: six letters, then two letters or digits, then an
        /// optional group of exactly three letters or digits. The ^ and $ anchors reject longer
        /// input, so a 9 or 10 character string fails.
        /// </summary>
        public const string SwiftCode = "^[A-z]{6}[A-z0-9]{2}([A-z0-9]{3})?$";
        #endregion RegexPattern



        /// <summary>
        /// Unlike the const members above, these are static fields. They are read at run time, and
        /// any code can reassign them for the whole process.
        /// </summary>
        public static string BiometricLoginFailedTitle = "Could not login";
        public static string BiometricLoginFailedMessage = "Please try to login using your Password.";
        public static string BiometricAuthentication = "Biometric Authentication";
        public static string ApplicationDateFormat = "dd MMM yyyy";
        public static string AcceptReject = "AcceptReject";
        /// <summary>
        /// Number of items per page, 20 unless reassigned.
        /// </summary>
        public static int PageSize = 20;
        public static string MISSINGSCAN = "MISSINGSCAN";
    }
}
