using System.Net.Http;
using EvraTo.Mobile.Seafarer.Services.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(HttpClientService))]
namespace EvraTo.Mobile.Seafarer.Services.DependencyServices
{
    /// <summary>
    /// The HttpClient the REST helpers share, registered with DependencyService.
    /// </summary>
    public class HttpClientService : IHttpClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public HttpClient HttpClient => _httpClient;
    }
}
