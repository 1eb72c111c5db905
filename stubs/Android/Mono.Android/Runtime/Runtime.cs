// Stand-in for Android.Runtime of Mono.Android: the Java object interface, casts and generated-code helpers and
// attributes.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Implemented by every bound Java object and Java interface.
    /// </summary>
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// Names a library's generated Resource class (on Xamarin.Essentials' Android build).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    /// <summary>
    /// Called by generated Resource classes. Resource ids here are the compiled constants, so there is
    /// nothing to update.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Views a Java object as another Java type it implements.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            return instance as TResult ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
        }
    }
}
