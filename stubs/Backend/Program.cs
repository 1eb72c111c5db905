// Part of the backend stand-in for the app's REST servers: start-up, port setting, auth gate.
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace SeafarerBackend
{
    /// <summary>
    /// Serves every base URI of the app under its own path prefix (wf/, token/, compliance/ ...) on
    /// 127.0.0.1. The port is `--port N`, else SEAFARER_BACKEND_PORT, else 5080; access tokens
    /// live SEAFARER_TOKEN_SECONDS, else the seed's tokenLifetimeSeconds.
    /// </summary>
    public static class Backend
    {
        public static void Main(string[] args)
        {
            var port = 5080;
            var i = Array.IndexOf(args, "--port");
            var setting = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("SEAFARER_BACKEND_PORT");
            if (!string.IsNullOrWhiteSpace(setting))
            {
                port = int.Parse(setting);
            }
            using (var host = Start(port))
            {
                // SEAFARER_TOKEN_SECONDS shortens the access tokens' life, to see the app refresh them.
                if (int.TryParse(Environment.GetEnvironmentVariable("SEAFARER_TOKEN_SECONDS"), out var seconds))
                {
                    host.Store.TokenLifetime = TimeSpan.FromSeconds(seconds);
                }
                Console.WriteLine($"Backend stand-in listening on {host.BaseUrl} (Ctrl+C to stop)");
                host.WaitForShutdown();
            }
        }

        /// <summary>
        /// Starts the backend in this process on 127.0.0.1 (port 0 picks a free one), seeded from
        /// dataFile or the seed.json beside the assembly. Dispose the result to stop it.
        /// </summary>
        public static BackendHost Start(int port, string dataFile = null)
        {
            var store = new Store(dataFile);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            // The language data call is built with a doubled slash ("wf//api/..."); fold it.
            app.Use((ctx, next) =>
            {
                var path = ctx.Request.Path.Value;
                while (path.Contains("//"))
                {
                    path = path.Replace("//", "/");
                }
                ctx.Request.Path = path;
                return next();
            });
            app.UseRouting();
            // One request at a time against the store; calls needing a session get the user or 401.
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    if (!Store.IsAnonymous(ctx.Request.Path.Value) && !store.Authenticate(ctx))
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        await ctx.Response.WriteAsJsonAsync(new { Message = "Authorization has been denied for this request." });
                        return;
                    }
                    await next();
                }
                finally
                {
                    gate.Release();
                }
            });

            TokenEndpoints.Map(app, store);
            ComplianceEndpoints.Map(app, store);
            UserEndpoints.Map(app, store);
            ContentEndpoints.Map(app, store);
            CrewEndpoints.Map(app, store);
            DocumentEndpoints.Map(app, store);
            ReferenceEndpoints.Map(app, store);
            NotificationEndpoints.Map(app, store);
            ProfileEndpoints.Map(app, store);
            CrewingEndpoints.Map(app, store);
            PayEndpoints.Map(app, store);
            ExpenseEndpoints.Map(app, store);
            SafetyEndpoints.Map(app, store);
            LoyaltyEndpoints.Map(app, store);
            PolicyEndpoints.Map(app, store);
            TaskEndpoints.Map(app, store);
            TravelEndpoints.Map(app, store);
            SeaServiceEndpoints.Map(app, store);
            AppraisalEndpoints.Map(app, store);
            FreshdeskEndpoints.Map(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new BackendHost(app, store, new Uri(address).Port);
        }
    }

    /// <summary>
    /// A running backend: its base URL (with the trailing slash the app's base URIs expect) and its
    /// store, which tests read to see what the backend now holds.
    /// </summary>
    public sealed class BackendHost : IDisposable
    {
        private readonly WebApplication _app;

        internal BackendHost(WebApplication app, Store store, int port)
        {
            _app = app;
            Store = store;
            Port = port;
            BaseUrl = $"http://127.0.0.1:{port}/";
        }

        public string BaseUrl { get; }
        public int Port { get; }
        public Store Store { get; }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C or SIGTERM).</summary>
        public void WaitForShutdown() => _app.WaitForShutdownAsync().GetAwaiter().GetResult();

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
