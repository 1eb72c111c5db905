/*
 * Contract for biometric sign-in. Callers can test IsAvailable, query the authentication type, and
 * call AuthenticateAsync with a request configuration and an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

using EvraTo.Mobile.Seafarer.Models.Enums;
using EvraTo.Mobile.Seafarer.Utility;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface IBiometric
    {
        Task<BiometricResult> AuthenticateAsync(BiometricRequestConfiguration requestConfiguration, CancellationToken cancellationToken = default);

        bool IsAvailable();

        Task<AuthenticationType> GetAuthenticationTypeAsync();
    }
}
