using System;
using Android.Content;
using AndroidHost;
using EvraTo.Mobile.Seafarer.Droid;
using Xunit;

// The settings tests share the process-wide SEAFARER_DATA setting, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvraTo.Mobile.Seafarer.Tests
{
    /// <summary>
    /// The app started as the launcher starts it (MainActivity on the Android stand-in, which sets
    /// Xamarin.Forms up), on a fresh SEAFARER_DATA folder.
    /// </summary>
    public sealed class AndroidApp : IDisposable
    {
        public AndroidApp(Intent launch = null)
        {
            Store = new LocalStore();
            Screen = Screen.Start(typeof(MainActivity), launch);
        }

        public LocalStore Store { get; }

        public Screen Screen { get; }

        public void Dispose()
        {
            Screen.Quit();
            Store.Dispose();
        }
    }

    /// <summary>
    /// The tests that start the app: the Android stand-in (main thread, Xamarin.Forms, device
    /// services) is process-wide.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class AndroidCollection
    {
        public const string Name = "Android";
    }
}
