/*
 * Serves HTTP on a loopback port picked by briefly binding a TcpListener to port 0. A background
 * loop answers every request with the same status and JSON body and appends each request's method,
 * path and query, Authorization header and body to Requests. Dispose closes the listener, which
 * ends the loop through the exception from the pending GetContextAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Tests
{
    /// <summary>
    /// An HTTP listener on a free 127.0.0.1 port that answers every request with one status and
    /// body, and keeps what it was asked.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LoopbackServer(HttpStatusCode status, string body)
        {
            // Port 0 lets the system choose a free port. The probe is stopped so the HttpListener
            // can take that port under the same address.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUri = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUri);
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        // Closing the listener makes GetContextAsync throw, which ends the loop.
                        return;
                    }
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // The request is recorded before the response is written, so the entry is
                        // in the list by the time the reply is sent.
                        Requests.Add(new Request(context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Request.Headers["Authorization"], await reader.ReadToEndAsync()));
                    }
                    // A null body is sent as an empty response with the given status.
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    context.Response.StatusCode = (int)status;
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string BaseUri { get; }

        public List<Request> Requests { get; } = new List<Request>();

        public void Dispose()
        {
            _listener.Close();
        }

        public record Request(string Method, string PathAndQuery, string Authorization, string Body);
    }
}
