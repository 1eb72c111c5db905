using System.Text;
using System.Threading.Tasks;
using Android.Gms.Pay;
using EvraTo.Mobile.Seafarer.Interface;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Saves a pass to the phone's wallet through the Google Pay passes API: the wallet shows the
    /// pass and the user accepts or declines it there.
    /// </summary>
    public class WalletService : IWalletService
    {
        private const int SavePassesRequestCode = 1000;

        /// <summary>
        /// The bytes are the pass's JSON text.
        /// </summary>
        public Task AddToWalletAsync(byte[] passByteArray)
        {
            var activity = MainActivity.Instance;
            Pay.GetClient(activity).SavePasses(Encoding.UTF8.GetString(passByteArray), activity, SavePassesRequestCode);
            return Task.CompletedTask;
        }
    }
}
