namespace EvraTo.Mobile.Seafarer.Utility
{
    /// <summary>
    /// Localisation state shared by the pages.
    /// </summary>
    public static class CrossLocalization
    {
        /// <summary>
        /// True once a page has sent its read receipt, so a language switch that reloads the same
        /// page sends no second request.
        /// </summary>
        public static bool IsFromSamePage { get; set; }
    }
}
