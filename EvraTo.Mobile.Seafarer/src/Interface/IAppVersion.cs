/*
 * Contract that exposes the app's version as a read-only string.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IAppVersion
    {
        string Version { get; }
    } 
}
