using System;
using System.IO;
using EvraTo.Mobile.Seafarer.Data;

namespace EvraTo.Mobile.Seafarer.Tests
{
    /// <summary>
    /// A fresh SEAFARER_DATA folder for one test, with the app's settings store in it.
    /// </summary>
    public sealed class LocalStore : IDisposable
    {
        public LocalStore()
        {
            Folder = Path.Combine(Path.GetTempPath(), "seafarer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SEAFARER_DATA", Folder);
            Settings = Open();
        }

        public string Folder { get; }

        public SettingService Settings { get; }

        /// <summary>
        /// Another store on the same database file, as the app has after a restart.
        /// </summary>
        public SettingService Open() => new SettingService(new DbConnection());

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SEAFARER_DATA", null);
            Directory.Delete(Folder, true);
        }
    }
}
