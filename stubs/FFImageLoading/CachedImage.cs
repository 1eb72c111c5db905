// Stand-in for FFImageLoading.Forms' CachedImage (a plain Xamarin.Forms image, no caching or rendering), its Android renderer's Init and the namespaces the code imports.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>An image; <c>Source</c> and <c>SourceProperty</c> are Xamarin.Forms.Image's.</summary>
    public class CachedImage : Image
    {
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        /// <summary>
        /// Called by the Android head at start-up. Images are not rendered by this stand-in, so
        /// there is no renderer to register.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
