/*
 * Declares a flat list of 26 named values, numbered 0 through 25 by position.
 */
namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    /// <summary>
    /// Members are numbered by position; reordering them changes their int values.
    /// </summary>
    public enum Key
    {
        RefreshHomePage,
        ScreenSize,
        CheckUpdate,
        /// <summary>
        /// The Original and Client color sets each have primary and secondary with base, dark and
        /// light. StatusBarHidden sits between the sets, so ClientPrimaryColor (10) is seven after
        /// OriginalPrimaryColor (3).
        /// </summary>
        OriginalPrimaryColor,
        OriginalPrimaryColorDark,
        OriginalPrimaryColorLight,
        OriginalSecondaryColor,
        OriginalSecondaryColorDark,
        OriginalSecondaryColorLight,
        StatusBarHidden,
        ClientPrimaryColor,
        ClientPrimaryColorDark,
        ClientPrimaryColorLight,
        ClientSecondaryColor,
        ClientSecondaryColorDark,
        ClientSecondaryColorLight,
        IsReloadScreen,
        UpdateProfile,
        Refresh,
        LoginUsingOtp,
        RefreshAvailability,
        IsUserLoggedIn,
        IsLogoutPerformed,
        TaskModified,
        ChangeSummaryPage,
        /// <summary>
        /// Last member, value 25. A member appended after it takes 26 and leaves the others
        /// unchanged.
        /// </summary>
        IsInAppUpdateNeeded
    }
}
