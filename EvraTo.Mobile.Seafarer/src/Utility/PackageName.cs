/*
 * Holds string constants giving a package identifier for each mobile platform and build variant;
 * as const values, they are copied into calling code when it compiles.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public class PackageName
    {
        public const string AndroidDevelopment = "com.Seafarers.Android.dev";
        public const string AndroidDevelopmentUat = "com.Seafarers.Android";
        public const string iOSDevelopment = "com.Seafarers.iOS.dev";
        public const string iOSDevelopmentUat = "com.Seafarers.iOS";

        /// <summary>
        /// Production identifiers use a different prefix from the ones above, so they cannot be
        /// derived from them by dropping a suffix.
        /// </summary>
        public const string AndroidProduction = "com.solmelix.vcrewconnect.android";
        public const string iOSProduction = "com.solmelix.vcrewconnect";

    }
}
