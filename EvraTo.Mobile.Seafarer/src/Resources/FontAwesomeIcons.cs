namespace EvraTo.Mobile.Seafarer.Resources
{
    /// <summary>
    /// Font Awesome glyphs shown as label text with the app's Font Awesome styles.
    /// </summary>
    public static class FontAwesomeIcons
    {
        public const string InfoCircle = "\uf05a";
    }
}
