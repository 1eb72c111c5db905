// Stand-in for Java.Interop.IJavaPeerable of Java.Interop: the .NET side of a Java object. Here every peer is a plain
// .NET object (Java.Lang.Object), so the interface asks for nothing.
namespace Java.Interop
{
    /// <summary>
    /// Implemented by every Java peer object; bound interfaces such as Application.IActivityLifecycleCallbacks
    /// extend it.
    /// </summary>
    public interface IJavaPeerable
    {
    }
}
