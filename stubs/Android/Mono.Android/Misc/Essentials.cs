// Stand-in for the parts of Mono.Android that only Xamarin.Essentials' Android build names: the linker attribute on
// the assembly, and System.Drawing's Color and Rectangle, which Mono.Android carried and .NET keeps in its own library.
using System;
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(System.Drawing.Color))]
[assembly: TypeForwardedTo(typeof(System.Drawing.Rectangle))]

namespace Android
{
    /// <summary>
    /// Marks an assembly that the linker may trim.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class LinkerSafeAttribute : Attribute
    {
    }
}
