// Stand-in for Rg.Plugins.Popup's platform entry point and the namespaces the app imports.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Called by the Android head at start-up. The popup stack needs no platform set-up here,
        /// so the activity (Android Context) and bundle, typed object to keep this assembly free of
        /// Android, are not used.
        /// </summary>
        public static void Init(object context, object bundle)
        {
        }
    }
}
