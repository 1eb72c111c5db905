/*
 * Contract that exposes the app's package name as a read-only string.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IPackageName
    {
        string PackageName { get; }
    } 
}
