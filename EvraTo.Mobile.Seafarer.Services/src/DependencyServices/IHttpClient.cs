/*
 * Gives shared code one platform-supplied HttpClient through a dependency service.
 */
using System.Net.Http;

namespace EvraTo.Mobile.Seafarer.Services.DependencyServices
{
    public interface IHttpClient
    {
        HttpClient HttpClient { get; }
      
    }
}
