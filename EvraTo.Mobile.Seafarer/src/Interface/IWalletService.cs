/*
 * Contract for asynchronously adding a pass, given as bytes, to a wallet.
 */
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IWalletService
    {
        Task AddToWalletAsync(byte[] passByteArray);
    }
}
