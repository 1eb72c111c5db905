/*
 * Collects the key strings and fixed values for session, user, vessel, consent, travel and QR-code
 * settings in one place, so code that writes a setting and code that reads it can use the same
 * spelling. Every member except the last two is a const, and const values are copied into calling
 * code at compile time, so changing one requires those callers to be rebuilt.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public static class SettingConstants
    {
        public const string SessionToken = "vsid";
        public const string RefreshToken = "rfid";
        public const string LogicUTC = "loginTime";
        public const string ExpiresIn = "expiresin";
        public const string CurrentUser = "displayName";
        public const string EmailAddress = "emailName";
        public const string SaveCurrentVessel = "saveCurrentVessel";
        public const string DemoMode = "demoMode";

        public const string UserFleet = "userFleet";
        public const string UserSiteId = "userSiteId";

        public const string UserId = "userId";

        public const string UserCompany = "userCompany";
        public const string UserSiteType = "userSiteType";
        public const string FavTypeVessel = "VESSEL";
        public const string FavTypeVesselContext = "VESSELCONTEXT";
        public const string AcceptedGdprVersion = "AcceptedGdprVersion";

        public const string TravelReadDate = "TravelReadDate";

        //QRCode
        public const string CrewIDqr = "crewidQR";
        public const string CrewNameQR = "crewnameQR";
        public const string PCNqr = "pcnQR";
        public const string LastNameQR = "lastnameQR";

        /// <summary>
        /// Unlike the members above, these two are mutable static fields, not constants. They are
        /// read at run time and cannot be used where C# requires a compile-time constant, such as a
        /// case label.
        /// </summary>
        public static string Securekey = "SecureKey";
        public static string UseBiometricAuthentication = "UseBiometricAuthentication";

    }
}
