// Stand-in for Java.IO.File of Mono.Android: a path on the local disk.
using System;
using System.Collections.Generic;
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private static readonly Random TempNames = new Random();
        private static readonly List<string> ToDelete = new List<string>();

        public File(string pathname)
        {
            Path = pathname;
        }

        public File(File parent, string child)
        {
            Path = System.IO.Path.Combine(parent.Path, child);
        }

        public string Path { get; }

        public static string Separator => System.IO.Path.DirectorySeparatorChar.ToString();

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        /// <summary>
        /// Only GetFullPath is applied here, so symbolic links are not resolved, unlike Java's
        /// canonical path.
        /// </summary>
        public string CanonicalPath => AbsolutePath;

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            // A folder that can't be created throws here, whereas Java's mkdirs returns false.
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>
        /// Creates a new empty file named prefix + a random number + suffix in the folder.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            if (prefix == null || prefix.Length < 3)
                throw new ArgumentException("Prefix string too short", nameof(prefix));
            var folder = directory?.Path ?? System.IO.Path.GetTempPath();
            Directory.CreateDirectory(folder);
            while (true)
            {
                long number;
                lock (TempNames)
                    number = (long)(TempNames.NextDouble() * long.MaxValue);
                var path = System.IO.Path.Combine(folder, prefix + number + (suffix ?? ".tmp"));
                try
                {
                    using (new FileStream(path, FileMode.CreateNew))
                        return new File(path);
                }
                catch (IOException) when (System.IO.File.Exists(path))
                {
                }
            }
        }

        /// <summary>
        /// Has the file or empty folder deleted when the app's process ends, the latest asked first.
        /// </summary>
        public void DeleteOnExit()
        {
            lock (ToDelete)
                ToDelete.Add(AbsolutePath);
        }

        internal static void ProcessEnded()
        {
            string[] paths;
            lock (ToDelete)
            {
                paths = ToDelete.ToArray();
                ToDelete.Clear();
            }
            for (int i = paths.Length - 1; i >= 0; i--)
            {
                try
                {
                    if (Directory.Exists(paths[i]))
                        Directory.Delete(paths[i]);
                    else
                        System.IO.File.Delete(paths[i]);
                }
                catch (IOException)
                {
                }
            }
        }

        public override string ToString() => Path;
    }
}
