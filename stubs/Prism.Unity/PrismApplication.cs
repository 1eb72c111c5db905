// Stand-in for Prism.Unity.Forms' PrismApplication (Prism is not served by the package registry).
using Prism.Ioc;
using Prism.Unity.Forms;

namespace Prism.Unity
{
    /// <summary>A Prism application whose container is Unity.</summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
            : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }
}
