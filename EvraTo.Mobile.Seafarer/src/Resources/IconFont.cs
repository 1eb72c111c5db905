namespace EvraTo.Mobile.Seafarer.Resources
{
    /// <summary>
    /// Font Awesome glyphs used as FontImageSource glyphs on toolbar items.
    /// </summary>
    public static class IconFont
    {
        public const string Exit = "\uf2f5";
        public const string Help = "\uf059";
    }
}
