// Stand-in for Android.Util of Mono.Android: the log (written to logcat.txt in the app's data folder),
// sparse arrays, display metrics and units.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Util
{
    public static class Log
    {
        private static readonly object Gate = new object();

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, Format(format, args));

        private static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        private static int Write(string level, string tag, string msg)
        {
            string line = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {level} {tag}: {msg}{System.Environment.NewLine}";
            lock (Gate)
                File.AppendAllText(Path.Combine(Android.OS.DataFolder.Root, "logcat.txt"), line);
            return line.Length;
        }
    }

    public class SparseIntArray : Java.Lang.Object
    {
        private readonly SortedDictionary<int, int> _values = new SortedDictionary<int, int>();

        public void Append(int key, int value) => _values[key] = value;

        public int Get(int key) => _values.TryGetValue(key, out var value) ? value : 0;
    }

    /// <summary>
    /// A screen's size in pixels and its density (pixels a dp).
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }
}
