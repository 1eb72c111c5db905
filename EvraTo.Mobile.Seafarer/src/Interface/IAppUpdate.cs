/*
 * Contract for an asynchronous update check that returns a boolean.
 */
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IAppUpdate
    {
        Task<bool> CheckForUpdate();
    } 
}
