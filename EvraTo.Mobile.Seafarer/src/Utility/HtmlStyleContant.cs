namespace EvraTo.Mobile.Seafarer.Utility
{
    /// <summary>
    /// Style sheet of the HTML pages built from CMS content (campaigns, help, web content,
    /// V-Loyalty): a padded box with a header row (#head title, #detailLabel/#detail pairs), the
    /// content row and an optional footer card with a centred button.
    /// </summary>
    public static class HtmlStyleContant
    {
        public const string CampaignStyle =
            "body { margin: 0; font-family: sans-serif; font-size: 15px; color: #1d2a3a; } " +
            ".box { padding: 16px; } " +
            ".row.header { margin-bottom: 12px; } " +
            ".row.content img, .row.content video { max-width: 100%; height: auto; } " +
            ".row.footer { padding: 12px 0; text-align: center; } " +
            "#head { font-size: 20px; margin: 0 0 8px 0; } " +
            "#detailLabel { font-size: 13px; color: #848484; } " +
            "#detail { font-size: 15px; margin-bottom: 4px; } " +
            "hr { border: 0; border-top: 1px solid #e5e5e5; margin: 8px 0; } " +
            ".card { margin-top: 16px; } " +
            ".center { display: block; text-align: center; } " +
            ".button { padding: 10px 24px; border-radius: 4px; background: #00a99d; color: #ffffff; text-decoration: none; }";
    }
}
