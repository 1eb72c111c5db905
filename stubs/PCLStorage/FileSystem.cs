// Stand-in for PCLStorage (not served by the package registry): the local storage folder is a real
// folder on disk, SEAFARER_DATA if set, else "seafarer" under the user's local application data.
using System;
using System.IO;

namespace PCLStorage
{
    public interface IFolder
    {
        string Path { get; }
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DiskFileSystem();

        private class DiskFileSystem : IFileSystem, IFolder
        {
            public IFolder LocalStorage => this;

            public string Path
            {
                get
                {
                    var path = Environment.GetEnvironmentVariable("SEAFARER_DATA");
                    if (string.IsNullOrEmpty(path))
                        path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "seafarer");
                    Directory.CreateDirectory(path);
                    return path;
                }
            }
        }
    }
}
