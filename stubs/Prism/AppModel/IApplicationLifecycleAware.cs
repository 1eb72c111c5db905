// Stand-in for Prism's Prism.AppModel namespace (Prism is not served by the package registry).
// The app imports the namespace but uses none of it; this interface is what gives it a type.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}
