/*
 * Sends HTTP POST requests through an HttpClient fetched from the Xamarin.Forms DependencyService,
 * held in a static field for each closed type T. PostFileFetchObject uploads a stream as multipart
 * form data alongside string fields and turns the JSON reply into T. PostFetchStream posts an
 * object as a JSON body and hands back the raw response stream. Both methods turn failed status
 * codes into exceptions: some codes get a SecurityException or WebException with a fixed
 * RestSupport message, and the rest go to RestSupport.CreateExceptionFromResponseErrors.
 * Cancellation is passed to SendAsync and also checked between steps.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    public static class RestServiceCallFileTransfer<T>
    {
        /// <summary>
        /// Set once for each closed generic type when that type is first used, so an IHttpClient
        /// implementation must be registered with DependencyService before any call.
        /// </summary>
        static HttpClient Client = Xamarin.Forms.DependencyService.Get<DependencyServices.IHttpClient>().HttpClient;

        /// <summary>
        /// Extra headers go on the multipart content, not on the request. A reply with an empty or
        /// whitespace body gives default(T), and so does one that fails to deserialize.
        /// </summary>
        public static async Task<T> PostFileFetchObject(string url, CancellationToken ct, System.IO.Stream file, string fileName, Dictionary<string, string> toPost = null, Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {
            var formData = new MultipartFormDataContent();
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = formData };

            // Add auth header
            if (token != null)
            {
                // Only the first token entry is used: the key is the scheme and the value the
                // parameter, so {"Bearer": "abc"} sends "Authorization: Bearer abc". It is set on
                // this request only, not on the shared client.
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }

            if (headers != null)
            {
                foreach (var item in headers)
                {
                    // These become content headers, so a name that .NET treats only as a request
                    // header makes Add throw.
                    formData.Headers.Add(item.Key, item.Value);
                }
            }

            if (toPost != null)
            {
                foreach (var item in toPost.Keys)
                {
                    // Each key becomes the field name and its value is sent as string content.
                    formData.Add(new StringContent(toPost[item]), item);
                }
            }


            // With file
            var fileContent = new StreamContent(file);
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("file")
            {
                FileName = fileName
            };

            // The file part is appended after every string field.
            formData.Add(fileContent, "file", fileName);

            // Stops before anything is sent if the token is already cancelled.
            ct.ThrowIfCancellationRequested();

            var response = await Client.SendAsync(request, ct);

            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized: throw new SecurityException(RestSupport.ServiceSecWarning, new Exception(response.Content.ToString())); // Unauthorized
                    case HttpStatusCode.NotFound: throw new WebException(RestSupport.ServiceResourceNotFound); // 404 
                    case HttpStatusCode.Forbidden: throw new WebException(RestSupport.ServiceForbidden); // 403 
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable: throw new WebException(RestSupport.ServiceUnavailable, new Exception(response.Content.ToString()));
                    case HttpStatusCode.InternalServerError: throw new WebException(RestSupport.ServiceUnavailable, new Exception(response.Content.ToString())); // 500
                    // The message here is the enum name, "GatewayTimeout", not a RestSupport text.
                    case HttpStatusCode.GatewayTimeout: throw new WebException(HttpStatusCode.GatewayTimeout.ToString(), new Exception(response.Content.ToString())); // Timeout
                    case HttpStatusCode.PaymentRequired:
                    case HttpStatusCode.NotImplemented:
                        // These codes leave the switch without throwing, so they fall through to
                        // the generic error path below.
                        break;
                }
                // Inside this branch the status is never 200, so this test always holds. Every
                // code not thrown above, such as 400, 402 or 501, is built from the response body
                // here.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var ex = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw ex;
                }
            }

            var jsonContent = await response.Content.ReadAsStringAsync();

            ct.ThrowIfCancellationRequested();

            // An empty body yields default(T), which is null for reference types and zero or empty
            // for value types.
            if (string.IsNullOrWhiteSpace(jsonContent))
            {
                return await Task.Factory.StartNew<T>(() => default(T));
            }

            ct.ThrowIfCancellationRequested();
            try
            {
                // Null values and JSON members with no match on T are ignored rather than failing.
                return JsonConvert.DeserializeObject<T>(jsonContent, RestSupport.JsonSettings);
            }
            catch (Exception)
            {
                // Any deserialization error is swallowed, so callers get the same default(T) for a
                // malformed body as for an empty one.
                return await Task.Factory.StartNew<T>(() => { return default(T); });
            }
        }

        /// <summary>
        /// Serializes toPost as UTF-8 JSON and returns the open response stream, which the caller
        /// must read and dispose. GatewayTimeout and NotImplemented are not special-cased here and
        /// go through the generic error path.
        /// </summary>
        public static async Task<System.IO.Stream> PostFetchStream(string url, object toPost, CancellationToken ct, Dictionary<string, string> headers = null, Dictionary<string, string> token = null)
        {

            HttpContent content = new StringContent(JsonConvert.SerializeObject(toPost), Encoding.UTF8, RestSupport.ContentTypeJson);
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(url)) { Content = content };
            if (headers != null)
            {
                foreach (var item in headers)
                {
                    // Headers are added to the JSON content, next to its application/json content
                    // type.
                    content.Headers.Add(item.Key, item.Value);
                }

            }

            // Add token to header
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(token.First().Key, token.First().Value);
            }


            ct.ThrowIfCancellationRequested();

            var response = await Client.SendAsync(request, ct);

            ct.ThrowIfCancellationRequested();

            if (!response.IsSuccessStatusCode)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Unauthorized: throw new SecurityException(RestSupport.ServiceSecWarning, new Exception(response.Content.ToString())); // Unauthorized
                    case HttpStatusCode.NotFound: throw new WebException(RestSupport.ServiceResourceNotFound); // 404 
                    case HttpStatusCode.Forbidden: throw new WebException(RestSupport.ServiceForbidden); // 403 
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable: throw new WebException(RestSupport.ServiceUnavailable, new Exception(response.Content.ToString()));
                    case HttpStatusCode.InternalServerError: throw new WebException(RestSupport.ServiceUnavailable, new Exception(response.Content.ToString())); // 500
                    case HttpStatusCode.PaymentRequired:
                        break;
                }
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var ex = RestSupport.CreateExceptionFromResponseErrors(response);
                    throw ex;
                }
            }

            // The stream stays tied to the response, which is never disposed here.
            var Stream = await response.Content.ReadAsStreamAsync();

            ct.ThrowIfCancellationRequested();

            if (Stream == null)
                return null;

            ct.ThrowIfCancellationRequested();

            return Stream;
        }
    }
}
