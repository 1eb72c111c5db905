using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using EvraTo.Mobile.Seafarer.Interface;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(PackageNameService))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// The installed package's name, e.g. com.Seafarers.Android.dev for a development build.
    /// </summary>
    public class PackageNameService : IPackageName
    {
        public string PackageName => AppInfo.PackageName;
    }
}
