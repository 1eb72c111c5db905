// Stand-ins for types of namespaces of Mono.Android that the head imports but uses nothing from; each holds
// one type of its real namespace so that the imports resolve.
namespace Android.AccessibilityServices
{
    public abstract class AccessibilityService : Java.Lang.Object
    {
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
    }
}

namespace Org.Apache.Http.Impl.Client
{
    public class DefaultHttpClient : Java.Lang.Object
    {
    }
}

namespace Org.Apache.Http.Client.Methods
{
    public class HttpGet : Java.Lang.Object
    {
    }
}
