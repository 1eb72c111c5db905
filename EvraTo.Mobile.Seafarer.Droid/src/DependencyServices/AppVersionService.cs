using EvraTo.Mobile.Seafarer.Droid.DependencyServices;
using EvraTo.Mobile.Seafarer.Interface;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(AppVersionService))]
namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// The version name of the installed package (its manifest's versionName).
    /// </summary>
    public class AppVersionService : IAppVersion
    {
        public string Version => AppInfo.VersionString;
    }
}
