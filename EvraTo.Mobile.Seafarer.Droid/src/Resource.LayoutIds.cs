namespace EvraTo.Mobile.Seafarer.Droid
{
    /// <summary>
    /// Ids of the app's resources that the code reads (Resources/layout/toolbar.xml of the project).
    /// </summary>
    public partial class Resource
    {
        public partial class Layout
        {
            public const int toolbar = 0x7F0B0000;
        }
    }
}
