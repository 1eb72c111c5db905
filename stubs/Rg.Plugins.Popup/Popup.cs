// Stand-in for Rg.Plugins.Popup's platform entry point and the namespaces the app imports.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Called by the Android head at start-up: the new activity's window shows none of the
        /// popups of an earlier one. The activity (Android Context) and bundle, typed object to keep
        /// this assembly free of Android, are not used.
        /// </summary>
        public static void Init(object context, object bundle)
        {
            Services.PopupNavigation.Instance.PopAllAsync(false);
        }
    }
}
