// Stand-in for Microsoft.AppCenter: records the start-up calls and sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Assert,
        None
    }

    public static class AppCenter
    {
        private static readonly Guid _installId = Guid.NewGuid();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        /// <summary>The app secret of the last <see cref="Start"/>, or null before it.</summary>
        public static string AppSecret { get; private set; }

        /// <summary>The services started so far, e.g. typeof(Analytics).</summary>
        public static List<Type> StartedServices { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            StartedServices.AddRange(services);
        }

        /// <summary>This installation's id, made once per run.</summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            return Task.FromResult<Guid?>(_installId);
        }
    }
}
