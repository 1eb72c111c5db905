/*
 * Calls the Xamarin Community Toolkit's XCT.Init from an instance method.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
    using global::Xamarin.CommunityToolkit.Helpers;

    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
