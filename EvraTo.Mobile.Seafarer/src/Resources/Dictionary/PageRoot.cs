namespace EvraTo.Mobile.Seafarer.Resources.Dictionary
{
    /// <summary>
    /// Names of the pages the assignment screens return to: the home page (under the drawer, via
    /// PageLibrary.GetPageWithPageRoot) and the availability page.
    /// </summary>
    public static class PageRoot
    {
        public const string HomePage = PageLibrary.HomePage;
        public const string AvailabilityPage = PageLibrary.AvailabilityPage;
    }
}
