// Stand-in for Xamarin.AndroidX.Core: the Mono.Android stand-in holds these AndroidX Core types (its content resolver
// reads FileProvider addresses), so this assembly forwards the ones Xamarin.Essentials' Android build names to it.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(AndroidX.Core.App.ActivityCompat))]
[assembly: TypeForwardedTo(typeof(AndroidX.Core.Content.ContextCompat))]
[assembly: TypeForwardedTo(typeof(AndroidX.Core.Content.FileProvider))]
[assembly: TypeForwardedTo(typeof(AndroidX.Core.Content.PermissionChecker))]
