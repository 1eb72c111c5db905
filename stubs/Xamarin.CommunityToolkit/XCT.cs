// Stand-in for Xamarin.CommunityToolkit's initialiser and the toolkit namespaces the app imports without using.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>
        /// Called from the Android head's generated initialiser so the linker keeps the toolkit.
        /// Nothing needs setting up here.
        /// </summary>
        public static void Init()
        {
        }
    }
}
