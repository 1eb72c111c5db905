// Stand-in for Microsoft.AppCenter.Crashes: the crash reporting service, named only in AppCenter.Start.
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Passed to AppCenter.Start as typeof(Crashes); it reports nothing.</summary>
    public static class Crashes
    {
    }
}
