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

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>Keeps the namespace the app imports; the app uses nothing from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>Keeps the namespace the app imports; the app uses nothing from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Keeps the namespace the app imports; the app uses nothing from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>Keeps the namespace the app imports; the app uses nothing from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>Keeps the namespace the app imports; the app uses nothing from it.</summary>
    internal static class NamespaceAnchor
    {
    }
}
