using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// The settings tests share the process-wide SEAFARER_DATA setting, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvraTo.Mobile.Seafarer.Tests
{
    /// <summary>
    /// The smallest Xamarin.Forms platform the tests need: DependencyService finds its
    /// registrations in the loaded assemblies. Replaced by the Android stand-in's Forms.Init later.
    /// </summary>
    public class HeadlessPlatform : IPlatformServices
    {
        private static bool _initialised;

        public static void Init()
        {
            if (!_initialised)
            {
                Device.PlatformServices = new HeadlessPlatform();
                _initialised = true;
            }
        }

        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public string RuntimePlatform => "Test";

        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => throw new NotSupportedException();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => input;

        public string GetMD5Hash(string input) => input;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication()
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }
}
