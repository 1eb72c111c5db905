using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using EvraTo.Mobile.Seafarer.Services.DependencyServices;
using Xamarin.Forms;
using System.Security;
using System.IO;
using System.Text;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    public static class RestServiceCall<T>
    {
        private static HttpClient Client = DependencyService.Get<IHttpClient>().HttpClient;
        public static async Task<List<T>> PostFetchList(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost));
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }
            // JSON content-type
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            ct.ThrowIfCancellationRequested();

            // do actual call
            var response = Task.FromResult(await Client.SendAsync(request, ct));
            ct.ThrowIfCancellationRequested();

            if(!response.Result.IsSuccessStatusCode)
            {
                switch (response.Result.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Result.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Result.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable");
#endif
                    default:
                        break;
                }
                if(response.Result.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response.Result);
                    throw exception;
                }
            }

            var jsonContent = await response.Result.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return new List<T>();

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<List<T>>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                return new List<T>();
            }
        }

        public static async Task<T> PostFetchObject(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();
 
            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static async Task<T> PostMultipartFormDataFetchObject(string url, MultipartFormDataContent toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null) {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = toPost };
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        internal static async Task<T> PatchFetchObject(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            HttpResponseMessage response = await
                Client.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead, ct);

            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {

                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static async Task<string> PostFetchString(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null, bool allowEmptyReponse = false)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable");
#endif
                    default:
                        break;
                }
                if(response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent) && !allowEmptyReponse)
                return null;

            ct.ThrowIfCancellationRequested();

            return jsonContent;
        }




        public static async Task<string> GetString(string url, CancellationToken ct,
                    Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            if(!Equals(headers,null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var stringContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(stringContent))
                return null;

            ct.ThrowIfCancellationRequested();

            return stringContent;
        }

        public static async Task<T> GetObject(string url, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }

        }

        public static async Task<T> GetObject(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(httpRequest, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        public static async Task<T> Delete(string url, object toPost, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            // content
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Delete, url) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }

        }

        public static async Task<List<T>> GetList(string url, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage response = await Client.SendAsync(request, ct);
            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return null;

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<List<T>>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static async Task<Stream> GetStream(string url, CancellationToken ct,
            Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(url));
            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!Equals(token, null))
            {
                // OAuth token
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            // do actual call
            HttpResponseMessage httpResponse = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            Stream response = await httpResponse.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();
            ct.ThrowIfCancellationRequested();

            try
            {  
                if (response != null)
                {
                    return response;
                }
                
            }
            catch (Exception)
            {
                return null;
            }
            return response;
        }

        internal static async Task<T> PutFetchObject(string url, object toPost, CancellationToken ct,
            Dictionary<string,string> headers = null, Dictionary<string, string> token = null)
        {
            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, "application/json");
            var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PUT"), new Uri(url)) { Content = content };

            if (!Equals(headers, null))
            {
                // headers
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
            }
            if(!Equals(token, null))
            {
                // OAuth token
                httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            ct.ThrowIfCancellationRequested();

            HttpResponseMessage response = await
                Client.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead, ct);

            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode) {
                    case HttpStatusCode.Unauthorized:
                        throw new SecurityException("User session has expired", new Exception(response.Content.ToString()));
                    case HttpStatusCode.NotFound:
                        throw new WebException("The web service resource not found on server");
                    case HttpStatusCode.Forbidden:
                        throw new WebException("You do not have right to performs this action");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
                    case HttpStatusCode.PaymentRequired: // 402
                        break;
                    case HttpStatusCode.BadGateway: 
                    case HttpStatusCode.ServiceUnavailable:
#if !DEBUG
                        throw new WebException("The web service is currently unavailable", new Exception(response.Content.ToString()));
#endif
                    default:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var exception = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw exception;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(jsonContent))
                return default(T);

            ct.ThrowIfCancellationRequested();

            try
            {
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }

}
